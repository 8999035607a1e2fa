/*
 * Declares the spooler, driver, print UI, global memory and window entry points as raw externs, so
 * callers hold plain handles and must pair OpenPrinter with ClosePrinter and
 * FindFirstPrinterChangeNotification with FindClosePrinterChangeNotification themselves. GetForms
 * is the only managed wrapper. It opens the local server and asks EnumForms for a byte count, then
 * allocates that much unmanaged memory and fills it. It copies each fixed-size record into a
 * PaperForm before it frees the buffer and closes the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Luminar.UI.Services
{
    /// <summary>
    /// The Windows print spooler's, printer driver's and window calls (winspool, printui, kernel32,
    /// user32) that the printer service and the paper forms hook use.
    /// </summary>
    internal static class PrinterNativeMethods
    {
        /// <summary>
        /// The failure value of handle-returning calls such as FindFirstPrinterChangeNotification,
        /// so callers compare against it rather than against zero.
        /// </summary>
        public const nint InvalidHandleValue = -1;

        /// <summary>
        /// Returning false from the callback stops EnumChildWindows early; the delegate need only
        /// live for that synchronous call.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        /// <summary>A paper form of the print server: flags (0 a user's form), name, size in micrometres.</summary>
        public readonly record struct PaperForm(int Flags, string Name, int Width, int Height);

        /// <summary>
        /// Sequential layout mirrors the native FORM_INFO_1 record, so Marshal.SizeOf gives the
        /// stride GetForms uses to step through the EnumForms buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FormInfo1
        {
            public int Flags;
            /// <summary>
            /// A pointer rather than a string because the text lives inside the same unmanaged
            /// buffer and must be read before that buffer is freed.
            /// </summary>
            public IntPtr Name;
            public int Width;
            public int Height;
            /// <summary>
            /// The four imageable-area fields keep the struct the full native size; dropping them
            /// would shift every record after the first.
            /// </summary>
            public int ImageableLeft;
            public int ImageableTop;
            public int ImageableRight;
            public int ImageableBottom;
        }

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "OpenPrinterW")]
        public static extern bool OpenPrinter(string pPrinterName, out nint phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool ClosePrinter(nint hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern nint FindFirstPrinterChangeNotification(nint hPrinter, int fdwFilter, int fdwOptions, IntPtr pPrinterNotifyOptions);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool FindNextPrinterChangeNotification(nint hChange, out int pdwChange, IntPtr pPrinterNotifyOptions, IntPtr ppPrinterNotifyInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        public static extern bool FindClosePrinterChangeNotification(nint hChange);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "GetPrinterDriverW")]
        public static extern bool GetPrinterDriver(nint hPrinter, string pEnvironment, int level, IntPtr pDriverInfo, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "DocumentPropertiesW")]
        public static extern int DocumentProperties(nint hWnd, nint hPrinter, string pDeviceName, nint pDevModeOutput, nint pDevModeInput, int fMode);

        /// <summary>
        /// With a zero output pointer the call returns how many items the capability has, which
        /// sizes the buffer for a second call.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "DeviceCapabilitiesW")]
        public static extern int DeviceCapabilities(string pDevice, string pPort, int fwCapability, IntPtr pOutput, IntPtr pDevMode);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "EnumFormsW")]
        private static extern bool EnumForms(nint hPrinter, int level, IntPtr pForm, int cbBuf, out int pcbNeeded, out int pcReturned);

        [DllImport("printui.dll", CharSet = CharSet.Unicode)]
        public static extern void PrintUIEntryW(nint hWnd, IntPtr hInstance, string lpszCmdLine, int nCmdShow);

        /// <summary>
        /// GlobalLock and GlobalUnlock must be paired for each use of a global memory handle, and
        /// GlobalFree returns zero on success.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern nint GlobalLock(nint hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool GlobalUnlock(nint hMem);

        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern nint GlobalFree(nint hMem);

        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// The StringBuilder is marshalled as a writable UTF-16 buffer, so its capacity bounds what
        /// the window can write back.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "SendMessageW")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, StringBuilder lParam);

        /// <summary>
        /// nMaxCount must not exceed the builder's capacity; the result is the character count, or
        /// zero on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetClassNameW")]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// The paper forms of the local print server (level 1 form records). A server that cannot
        /// be opened gives none.
        /// </summary>
        public static IReadOnlyList<PaperForm> GetForms()
        {
            var forms = new List<PaperForm>();
            // A null name opens the local print server; a failed open returns before the try
            // block, so ClosePrinter is never called on a handle that was not opened.
            if (!OpenPrinter(null, out nint server, IntPtr.Zero))
                return forms;

            IntPtr buffer = IntPtr.Zero;
            try
            {
                // The first call only sizes the buffer.
                EnumForms(server, 1, IntPtr.Zero, 0, out int needed, out _);
                // Zero means no forms or a failed sizing call; the empty list is returned and the
                // finally block still closes the server.
                if (needed <= 0)
                    return forms;

                buffer = Marshal.AllocHGlobal(needed);
                // If this call fails, for instance because a form was added after the sizing call,
                // the result is an empty list rather than a partial one.
                if (!EnumForms(server, 1, buffer, needed, out _, out int count))
                    return forms;

                // On a 64-bit process the record is 40 bytes (flags, padding, an 8-byte pointer,
                // six ints), so the third form starts at buffer + 80.
                int size = Marshal.SizeOf<FormInfo1>();
                for (int index = 0; index < count; index++)
                {
                    var form = Marshal.PtrToStructure<FormInfo1>(buffer + index * size);
                    // The name is copied out of the buffer here, while it is still allocated.
                    forms.Add(new PaperForm(form.Flags, Marshal.PtrToStringUni(form.Name), form.Width, form.Height));
                }

                return forms;
            }
            finally
            {
                // An early return can leave the buffer unallocated, so it is freed only when set.
                if (buffer != IntPtr.Zero)
                    Marshal.FreeHGlobal(buffer);
                ClosePrinter(server);
            }
        }
    }
}
