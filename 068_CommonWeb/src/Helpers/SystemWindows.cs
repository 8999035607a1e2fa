using System.Windows;

namespace Common.Web.Helpers
{
    /// <summary>
    /// Brings the program's windows to the front.
    /// </summary>
    public static class SystemWindows
    {
        /// <summary>
        /// Restores the window if it is minimised, then shows it above the other programs' windows
        /// and gives it the focus.
        /// </summary>
        public static void GlobalActivate(Window window)
        {
            if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }

            window.Show();
            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }
    }
}
