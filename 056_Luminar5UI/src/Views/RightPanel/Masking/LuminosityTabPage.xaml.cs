using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Luminar5.Core.Masking.Tools;
using Luminar5.UI.ViewModels.RightPanel.Masking.Tabs;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class LuminosityTabPage : Page
    {
        /// <summary>
        /// The luminosity settings come through bindings. A slider's drag begins the masking, each
        /// move of it previews the mask with the values bound, and its release applies them.
        /// </summary>
        public LuminosityTabPage()
        {
            InitializeComponent();
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((sender, e) => ViewModel?.BeginParametersChangingCommand.Execute()), true);
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler((sender, e) => ViewModel?.ParametersChangedCommand.Execute()), true);
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((sender, e) => ViewModel?.EndParametersChangingCommand.Execute()), true);
        }

        private LuminosityTabViewModel ViewModel => DataContext as LuminosityTabViewModel;
    }
}
