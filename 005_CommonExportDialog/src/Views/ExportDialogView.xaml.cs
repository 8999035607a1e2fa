using System.Windows;

namespace Common.ExportDialog.Views
{
    /// <summary>
    /// The export dialog window; its DataContext is an ExportDialogViewModel.
    /// </summary>
    public partial class ExportDialogView : Window
    {
        public ExportDialogView()
        {
            InitializeComponent();
        }
    }
}
