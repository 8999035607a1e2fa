using System;
using System.Runtime.InteropServices;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Windows' sent messages (user32): the call waits until the window has handled the message.
    /// </summary>
    public static class PostNativeMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
