/*
 * Modal confirmation dialog for stopping a cloud import, with its title, message and button text
 * supplied by the constructor.
 */
using System.Windows;

namespace Luminar.UI.Views.Dialogs
{
    public partial class StopCloudImportDialog
    {
        /// <summary>
        /// These are plain properties with no change notification, so they are set before
        /// InitializeComponent for bindings to read their final values.
        /// </summary>
        public string TitleActionText { get; private set; }
        public string InfoMessageText { get; private set; }
        
        public string ButtonActionText { get; private set; }

        public StopCloudImportDialog(string titleActionText, string infoMessage, string actionText)
        {
            TitleActionText = titleActionText;
            InfoMessageText = infoMessage;            
            ButtonActionText = actionText;
            Owner = Application.Current.MainWindow;
            InitializeComponent();
        }

        private void OnActionButtonClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown with ShowDialog closes it. True means the
            // action was confirmed, and the cancel handler sets false.
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
