/*
 * Watches messages sent to window procedures on the current thread, so that while a modal dialog
 * runs on that thread, OnHook sees them before the dialog does. On a WM_COMMAND whose control ID
 * is IDOK, it walks the target window's child windows. It takes the selected item text of the
 * first visible list box that has one and stores it in ConfirmedFormName. Create the instance
 * before the dialog is shown and dispose it after the dialog closes. Dispose unhooks once, and
 * later calls do nothing.
 */
using Common.Native.Helpers;
using System;
using System.Runtime.InteropServices;
using System.Text;
using Win32Helper = Common.Native.Helpers.Win32Helper;
using PostNativeMethods = Common.Native.Helpers.PostNativeMethods;

namespace Luminar.UI.Services
{
    /// <summary>Observes OK clicks in the standard paper-size dialog while it is modal</summary>
    internal sealed class PaperFormsSelectionHook : IDisposable
    {
        private const int WH_CALLWNDPROC = 4;
        private const uint WM_COMMAND = 0x0111;
        private const long IDOK = 1;
        private const int LB_GETCURSEL = 0x0188;
        private const int LB_GETTEXT = 0x0189;
        private const int LB_GETTEXTLEN = 0x018A;
        private const string CLS_LISTBOX = "ListBox";

        /// <summary>
        /// The field keeps the delegate reachable so the garbage collector doesn't free it while
        /// native code holds the callback.
        /// </summary>
        private readonly Win32Helper.LowLevelMouseProc _hookProc;
        private IntPtr _hook;

        public string? ConfirmedFormName { get; private set; }

        public PaperFormsSelectionHook()
        {
            _hookProc = OnHook;
            // A null module plus the current thread ID installs a thread-local hook, so only this
            // thread's sent messages pass through OnHook.
            _hook = Win32Helper.SetWindowsHookEx(WH_CALLWNDPROC, _hookProc, IntPtr.Zero, Win32Helper.GetCurrentThreadId());
        }

        public void Dispose()
        {
            if (_hook == IntPtr.Zero)
            {
                return;
            }

            Win32Helper.UnhookWindowsHookEx(_hook);
            _hook = IntPtr.Zero;
        }

        private IntPtr OnHook(int code, IntPtr wParam, IntPtr lParam)
        {
            // A negative code must be passed on unprocessed, as the hook contract requires.
            if (code >= 0)
            {
                var message = Marshal.PtrToStructure<CallWndProcMessage>(lParam);

                // The low word of wParam is the control ID, and masking discards the notification
                // code in the high word.
                if (message.Message == WM_COMMAND && (message.WParam.ToInt64() & 0xFFFF) == IDOK)
                {
                    // If no selection is found, the earlier confirmed name is kept rather than
                    // cleared.
                    ConfirmedFormName = GetSelectedFormName(message.WindowHandle) ?? ConfirmedFormName;
                }
            }

            // Every message is forwarded so other hooks and the dialog still receive it.
            return Win32Helper.CallNextHookEx(_hook, code, wParam, lParam);
        }

        // The dialog's paper-size control is a LISTBOX whose items are form names
        private static string? GetSelectedFormName(IntPtr dialogHandle)
        {
            string? formName = null;

            // Returning false stops the enumeration, so it ends at the first list box that yields
            // text.
            PrinterNativeMethods.EnumChildWindows(dialogHandle, (childHandle, _) =>
            {
                if (Common.Native.Helpers.Win32Helper.IsWindowVisible(childHandle) && IsListBox(childHandle))
                {
                    formName = GetListBoxSelectedText(childHandle);
                }

                return formName == null;
            }, IntPtr.Zero);

            return formName;
        }

        private static string? GetListBoxSelectedText(IntPtr listBoxHandle)
        {
            // A negative result (LB_ERR) means nothing is selected.
            var index = (int)PostNativeMethods.SendMessage(listBoxHandle, LB_GETCURSEL, IntPtr.Zero, IntPtr.Zero);

            if (index < 0)
            {
                return null;
            }

            // The returned length excludes the terminating NUL, hence the extra character in the
            // buffer.
            var length = (int)PostNativeMethods.SendMessage(listBoxHandle, LB_GETTEXTLEN, new IntPtr(index), IntPtr.Zero);

            if (length <= 0)
            {
                return null;
            }

            var buffer = new StringBuilder(length + 1);
            PrinterNativeMethods.SendMessage(listBoxHandle, LB_GETTEXT, new IntPtr(index), buffer);
            return buffer.ToString();
        }

        private static bool IsListBox(IntPtr windowHandle)
        {
            var className = new StringBuilder(256);

            // GetClassName returns 0 on failure, which counts as not a list box.
            return PrinterNativeMethods.GetClassName(windowHandle, className, className.Capacity) > 0
                && string.Equals(className.ToString(), CLS_LISTBOX, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Sequential layout in this field order matches CWPSTRUCT (lParam, wParam, message, hwnd),
        /// which PtrToStructure relies on.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct CallWndProcMessage
        {
            public IntPtr LParam;
            public IntPtr WParam;
            public uint Message;
            public IntPtr WindowHandle;
        }
    }
}
