using System.Windows;

namespace Common.TabMenu.Views
{
    /// <summary>
    /// The SmugMug share dialog; its content is the sign-in, upload or result view that the view model
    /// sets.
    /// </summary>
    public partial class SmugMugShareDialogView : Window
    {
        public SmugMugShareDialogView(object dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
        }
    }
}
