using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Common.Infrastructure.Interfaces;

namespace Common.UI.Helpers
{
    /// <summary>
    /// Receives the Windows messages of the main window; tells when the system accent colour
    /// changes.
    /// </summary>
    public class WindowBaseHelper : IWindowHelper
    {
        private const int WmDwmColorizationColorChanged = 0x0320;

        /// <summary>
        /// Raised with the new accent colour.
        /// </summary>
        public event EventHandler<Color> SystemAccentColorChanged;

        /// <summary>
        /// Raised with the arguments of a later launch. The later launch of this build only asks the
        /// window to come forward (DAMWindowHelper), with no arguments.
        /// </summary>
        public event Action<IReadOnlyCollection<string>> ArgumentsReceived;

        public WindowBaseHelper()
        {
        }

        /// <summary>
        /// Receives the messages of this window.
        /// </summary>
        public WindowBaseHelper(Window window)
        {
            Attach(window);
        }

        /// <summary>
        /// Starts receiving the window's messages once it has a handle.
        /// </summary>
        public void Attach(Window window)
        {
            window.SourceInitialized += (sender, e) =>
                HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WindowProc);
        }

        private IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            HandleWindowsMessage(hwnd, msg, wParam, lParam, ref handled);
            return IntPtr.Zero;
        }

        protected virtual void HandleWindowsMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WmDwmColorizationColorChanged)
            {
                // wParam carries the new colour as 0xAARRGGBB.
                var argb = unchecked((uint)wParam.ToInt64());
                var color = Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
                SystemAccentColorChanged?.Invoke(this, color);
            }
        }
    }
}
