using System.Windows;
using System.Windows.Input;
using Common.BatchProcessing.ViewModels;

namespace Common.BatchProcessing.Views
{
    /// <summary>
    /// The batch dialog: its DataContext, a BatchWindowViewModel, gives the title and the page
    /// shown. The settings page's event commands are called from here.
    /// </summary>
    public partial class ProcessingWindow : Window
    {
        public ProcessingWindow()
        {
            InitializeComponent();
        }

        private SettingsViewModel SettingsPage => (DataContext as BatchWindowViewModel)?.CurrentViewModel as SettingsViewModel;

        private void OnSettingsNameLostFocus(object sender, RoutedEventArgs e)
        {
            SettingsPage?.SaveSettingsOnLeaveCommand.Execute(e);
        }

        private void OnNumberPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            SettingsPage?.ResizeViewModel.PreviewTextInputCommand.Execute(e);
        }
    }
}
