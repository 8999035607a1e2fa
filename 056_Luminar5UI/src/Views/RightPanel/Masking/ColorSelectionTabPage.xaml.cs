using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Luminar5.Core.Masking.Tools;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class ColorSelectionTabPage : Page
    {
        /// <summary>
        /// The colour selection comes through bindings. Each move of the range's slider previews
        /// the mask with the range bound, and its release applies it.
        /// </summary>
        public ColorSelectionTabPage()
        {
            InitializeComponent();
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((sender, e) => ViewModel?.ParameterChangedCommand.Execute()), true);
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((sender, e) => ViewModel?.EndParameterChangingCommand.Execute()), true);
        }

        private ColorSelectionTabViewModel ViewModel => DataContext as ColorSelectionTabViewModel;
    }
}
