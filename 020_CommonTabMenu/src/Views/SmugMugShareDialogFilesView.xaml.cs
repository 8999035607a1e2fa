using System.Windows.Controls;

namespace Common.TabMenu.Views
{
    /// <summary>
    /// The upload form of the SmugMug share dialog: album, title, caption and keywords.
    /// </summary>
    public partial class SmugMugShareDialogFilesView : UserControl
    {
        public SmugMugShareDialogFilesView(object dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
        }
    }
}
