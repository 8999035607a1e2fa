using System.Windows;

namespace Luminar.UI.Views.Dialogs
{
    /// <summary>
    /// The export dialog over ExportParametersViewModel: the format and size sections; Export closes
    /// it with a true result, and the caller exports with the sections' parameters.
    /// </summary>
    public partial class ExportDialogView : Window
    {
        public ExportDialogView()
        {
            InitializeComponent();
        }

        private void OnExportClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
