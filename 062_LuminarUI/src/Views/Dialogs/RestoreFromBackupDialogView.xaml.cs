/*
 * Code-behind for the restore-from-backup window. It takes its view model in the constructor,
 * attaches to the main window when that is visible, and closes itself when the view model raises
 * Close.
 */
using System.Windows;
using System.Windows.Input;
using Luminar.UI.ViewModels.Dialogs;

namespace Luminar.UI.Views.Dialogs
{
    public partial class RestoreFromBackupDialogView
    {
        public RestoreFromBackupDialogView(RestoreFromBackupViewModel autoBackupViewModel)
        {
            InitializeComponent();
            DataContext = autoBackupViewModel;
            Loaded += Window_Loaded;
            SetOwner();
            ShowInTaskbar = true;
        }

        private void SetOwner()
        {
            // Owner is set only when the main window exists and is visible, which places the
            // dialog centered on its owner; otherwise it centers on screen. Exceptions here are
            // ignored so construction still finishes.
            try
            {
                var mainWindow = Application.Current.MainWindow;
                if (mainWindow != null && mainWindow.IsVisible)
                    Owner = mainWindow;

                WindowStartupLocation = Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            }
            catch { }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Close is hooked only if DataContext is still a RestoreFromBackupViewModel when the
            // window loads.
            if (DataContext is RestoreFromBackupViewModel viewModel)
                viewModel.Close += () => Close();
        }

        private void OnViewMouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void OnViewClosed(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
