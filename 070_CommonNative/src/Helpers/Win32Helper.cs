using System;
using System.Runtime.InteropServices;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Windows' message calls (user32).
    /// </summary>
    public static class Win32Helper
    {
        /// <summary>
        /// Puts the message in the window's queue (HWND_BROADCAST: every top-level window's) and
        /// returns without waiting.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// The message number that every process registering the same string gets.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegisterWindowMessage(string message);
    }
}
