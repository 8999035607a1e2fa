using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace Common.Native.Helpers
{
    /// <summary>
    /// Calls into Windows that WPF does not offer.
    /// </summary>
    public class NativeHelper
    {
        private const uint MapVirtualKeyToScanCode = 0;

        public static NativeHelper Instance { get; } = new NativeHelper();

        private NativeHelper()
        {
        }

        /// <summary>
        /// The character that the key types with the current keyboard layout and modifier state,
        /// or '\0' for a key that types none.
        /// </summary>
        public char GetCharFromKey(Key key)
        {
            var virtualKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            var keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            var scanCode = MapVirtualKey(virtualKey, MapVirtualKeyToScanCode);
            var buffer = new StringBuilder(2);
            var count = ToUnicode(virtualKey, scanCode, keyboardState, buffer, buffer.Capacity, 0);

            return count > 0 ? buffer[0] : '\0';
        }

        [DllImport("user32.dll")]
        private static extern bool GetKeyboardState(byte[] keyState);

        [DllImport("user32.dll")]
        private static extern uint MapVirtualKey(uint code, uint mapType);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int ToUnicode(uint virtualKey, uint scanCode, byte[] keyState,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder buffer, int bufferSize, uint flags);
    }
}
