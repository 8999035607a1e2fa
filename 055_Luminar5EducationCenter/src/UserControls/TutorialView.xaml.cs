using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.ViewModels;

namespace Luminar5.EducationCenter.UserControls
{
    public partial class TutorialView : UserControl
    {
        /// <summary>
        /// Shows the hints of the tutorial view model it is given as its data context.
        /// </summary>
        public TutorialView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A hint is placed by its measured size, which it is told of as it changes.
        /// </summary>
        private void OnHintSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is HintViewModel hint)
            {
                hint.HintWidth = e.NewSize.Width;
                hint.HintHeight = e.NewSize.Height;
                hint.HintSizeChangedCommand.Execute();
            }
        }
    }
}
