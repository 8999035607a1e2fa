using System.Windows;

namespace Common.MVVM.Helper
{
    /// <summary>
    /// Shows, closes or ends the running program through its main window, on the UI thread.
    /// </summary>
    public static class DisplayApplicationHelper
    {
        /// <summary>
        /// Brings the main window back and to the front (the licence screens need it seen).
        /// </summary>
        public static void ShowApplication()
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                var window = Application.Current.MainWindow;
                if (window == null)
                {
                    return;
                }

                window.Show();
                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }

                window.Activate();
            });
        }

        /// <summary>
        /// Closes the main window, which ends the program the usual way.
        /// </summary>
        public static void CloseApplication()
        {
            Application.Current?.Dispatcher.Invoke(() => Application.Current.MainWindow?.Close());
        }

        /// <summary>
        /// Ends the program at once, as when a plug-in run can't go on.
        /// </summary>
        public static void ShutdownApplication()
        {
            Application.Current?.Dispatcher.Invoke(() => Application.Current.Shutdown());
        }
    }
}
