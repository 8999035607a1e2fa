/*
 * Loads its XAML and takes its DataContext from the caller, so it shares the dialog's view model.
 */
using System.Windows.Controls;

namespace Common.TabMenu.Views
{
    public partial class SmugMugShareDialogAuthView : UserControl
    {
        public SmugMugShareDialogAuthView(object dataContext)
        {
            InitializeComponent();
            DataContext = dataContext;
        }
    }
}
