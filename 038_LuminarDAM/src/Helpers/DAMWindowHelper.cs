using Common.Infrastructure.ApplicationEnvironment;
using Common.Native.Helpers;
using Common.UI.Helpers;
using System;
using System.Windows;
using System.Windows.Interop;

namespace Luminar.DAM.Helpers
{
    /// <summary>
    /// Class DAMWindowHelper.
    /// </summary>
    /// <seealso cref="Common.Native.Helpers.WindowBaseHelper" />
    public class DAMWindowHelper : WindowBaseHelper
    {
        /// <summary>
        /// The Window
        /// </summary>
        private readonly Window _window;

        /// <summary>
        /// Initializes a new instance of the <see cref="DAMWindowHelper"/> class.
        /// </summary>
        /// <param name="window">The window.</param>
        public DAMWindowHelper(Window window) : base(window)
        {
            _window = window;
        }
        

        /// <summary>
        /// Handles the windows message.
        /// </summary>
        /// <param name="hwnd">The HWND.</param>
        /// <param name="msg">The MSG.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <param name="handled">if set to <c>true</c> [handled].</param>
        protected override void HandleWindowsMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // A second launch broadcasts this registered message. Marking it handled and returning
            // keeps it from reaching the base handler.
            if (msg == NativeMethods.ActivateWindowMessage)
            {
                ActivateMainWindow();
                handled = true;
                return;
            }
            
            base.HandleWindowsMessage(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Activates the main window.
        /// </summary>
        private void ActivateMainWindow()
        {
            // Show and Activate leave WindowState unchanged, so a minimized window has to be
            // restored first.
            if (_window.WindowState == WindowState.Minimized)
            {
                _window.WindowState = WindowState.Normal;
            }

            // Makes a hidden window visible before it is activated.
            _window.Show();
            _window.Activate();
        }
    }
}
