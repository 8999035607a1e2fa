using Common.Native.Helpers;
using System;

namespace Luminar.DAM.Helpers
{
    /// <summary>
    /// Class NativeMethods.
    /// </summary>
    public static class NativeMethods
    {
        /// <summary>
        /// Posts the activate window message.
        /// </summary>
        public static void PostActivateWindowMessage()
        {
            // 0xFFFF is HWND_BROADCAST, so every top-level window gets the message. Only windows
            // that registered the same string recognize its ID.
            Win32Helper.PostMessage( new IntPtr(0xFFFF), ActivateWindowMessage, IntPtr.Zero, IntPtr.Zero);
        }
        
        /// <summary>
        /// The activate window message
        /// </summary>
        public static readonly int ActivateWindowMessage = Win32Helper.RegisterWindowMessage("Activate_DAM_Window_Message");
    }
}
