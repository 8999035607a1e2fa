/*
 * Works on a printer's DEVMODEW record by byte offset, through a native pointer or through a byte
 * array pinned for the call. It converts between that record and a WPF print ticket with
 * PrintTicketConverter. Each field write also sets the field's dmFields bit, and each read first
 * checks the record's length and that bit. Ticket changes convert the ticket to a record, edit it
 * and convert back. Failures come back as false, null or the unchanged ticket, and converter
 * errors are logged.
 */
using System;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using Common.Files.Print;
using Common.Infrastructure.Logics.Loggers;

namespace Luminar.UI.Services
{
    /// <summary>
    /// Reads and writes a printer's settings record (the driver's DEVMODE, in its Unicode form) and
    /// carries settings between it and print tickets. Driver settings are the whole record as the
    /// driver's dialog left it, private part included.
    /// </summary>
    internal static class PrinterDevMode
    {
        /// <summary>
        /// dmDeviceName is 32 UTF-16 characters, 64 bytes, at the start of the record.
        /// </summary>
        private const int DeviceNameLength = 32;
        /// <summary>
        /// dmSize and dmDriverExtra give the public and private lengths, and dmFields is the bit
        /// mask of valid fields. The paper, ICM and media-type fields follow at their fixed
        /// DEVMODEW places.
        /// </summary>
        private const int SizeOffset = 68;
        private const int DriverExtraOffset = 70;
        private const int FieldsOffset = 72;
        private const int PaperSizeOffset = 78;
        private const int PaperLengthOffset = 80;
        private const int PaperWidthOffset = 82;
        private const int IcmMethodOffset = 188;
        private const int MediaTypeOffset = 196;

        /// <summary>
        /// Each dmFields bit marks the field of the same name as valid. IcmMethodNone is the ICM
        /// method that turns colour management off. UserPaperKind (DMPAPER_USER) tells the driver
        /// to take its length and width as the paper.
        /// </summary>
        private const int DmPaperSize = 0x2;
        private const int DmPaperLength = 0x4;
        private const int DmPaperWidth = 0x8;
        private const int DmIcmMethod = 0x1_0000;
        private const int DmMediaType = 0x20_0000;
        private const int IcmMethodNone = 1;
        private const short UserPaperKind = 256;

        public static int GetMediaType(nint devMode)
        {
            // Returns 0, which the setters treat as no media type, when the record is too short
            // for the field or its bit is clear.
            return HasField(devMode, DmMediaType, MediaTypeOffset) ? Marshal.ReadInt32(devMode, MediaTypeOffset) : 0;
        }

        public static bool TrySetMediaType(nint devMode, int mediaType)
        {
            // Zero or less keeps the driver's own media type.
            if (mediaType <= 0 || !HasRoom(devMode, MediaTypeOffset))
                return false;

            Marshal.WriteInt32(devMode, MediaTypeOffset, mediaType);
            SetFields(devMode, DmMediaType);
            return true;
        }

        /// <summary>
        /// The record's paper when it names its size (tenths of a millimetre), else null.
        /// </summary>
        public static PrinterCustomPaper GetPaper(nint devMode)
        {
            // Both the length and width bits must be set. The room check uses the width offset,
            // the last of the three paper fields.
            if (!HasField(devMode, DmPaperLength | DmPaperWidth, PaperWidthOffset))
                return null;

            var paper = new PrinterCustomPaper
            {
                DriverPaperKind = Marshal.ReadInt16(devMode, PaperSizeOffset),
                Width = Marshal.ReadInt16(devMode, PaperWidthOffset),
                Length = Marshal.ReadInt16(devMode, PaperLengthOffset)
            };
            return paper.HasSize ? paper : null;
        }

        public static bool TrySetPaper(nint devMode, PrinterCustomPaper paper)
        {
            // A null paper, a paper without a size or a null pointer leaves the record untouched.
            if (paper?.HasSize != true || devMode == IntPtr.Zero)
                return false;

            // A positive driver paper kind is kept; 0 or less becomes DMPAPER_USER. For example, a
            // custom 1000 × 1500 paper in tenths of a millimetre is written as kind 256, length
            // 1500 and width 1000.
            short kind = paper.DriverPaperKind > 0 ? (short)paper.DriverPaperKind : UserPaperKind;
            Marshal.WriteInt16(devMode, PaperSizeOffset, kind);
            Marshal.WriteInt16(devMode, PaperLengthOffset, (short)paper.Length);
            Marshal.WriteInt16(devMode, PaperWidthOffset, (short)paper.Width);
            SetFields(devMode, DmPaperSize | DmPaperLength | DmPaperWidth);
            return true;
        }

        public static bool TrySetPaper(byte[] devMode, PrinterCustomPaper paper)
        {
            // The array is pinned for the call, so the writes land in the caller's array itself.
            return InPinned(devMode, pointer => TrySetPaper(pointer, paper));
        }

        public static bool TrySetColorManagementOff(byte[] devMode)
        {
            return InPinned(devMode, pointer =>
            {
                // dmICMMethod at 188 needs a dmSize of at least 192.
                if (!HasRoom(pointer, IcmMethodOffset))
                    return false;

                Marshal.WriteInt32(pointer, IcmMethodOffset, IcmMethodNone);
                SetFields(pointer, DmIcmMethod);
                return true;
            });
        }

        /// <summary>
        /// A copy of the whole record (public part and the driver's private part).
        /// </summary>
        public static byte[] GetDriverSettings(nint devMode)
        {
            // The length is dmSize plus dmDriverExtra: for example, 220 public and 1000 private
            // bytes give a 1220-byte copy. A null pointer gives 0, and so null.
            int length = GetLength(devMode);
            if (length <= 0)
                return null;

            var settings = new byte[length];
            Marshal.Copy(devMode, settings, 0, length);
            return settings;
        }

        /// <summary>
        /// Puts saved driver settings back into the record when they are this printer's and of the
        /// record's length.
        /// </summary>
        public static bool TryApplyDriverSettings(nint devMode, string printerName, byte[] driverSettings)
        {
            // The length check keeps the copy inside the live record. Saved settings whose private
            // part has a different size are refused rather than written past its end.
            if (!IsPrintersRecord(driverSettings, printerName) || GetLength(devMode) != driverSettings.Length)
                return false;

            Marshal.Copy(driverSettings, 0, devMode, driverSettings.Length);
            return true;
        }

        public static bool TrySetBorderless(nint devMode, string printerName, bool isBorderless)
        {
            // The converter works on byte arrays, so the record is copied out, changed through a
            // ticket and copied back.
            byte[] record = GetDriverSettings(devMode);
            if (record is null)
                return false;

            try
            {
                using var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion);
                PrintTicket ticket = converter.ConvertDevModeToPrintTicket(record);
                ticket.PageBorderless = isBorderless ? PageBorderless.Borderless : PageBorderless.None;
                byte[] changed = converter.ConvertPrintTicketToDevMode(ticket, BaseDevModeType.UserDefault);
                // The result is copied back only at the live record's exact length, because the
                // copy writes over the bytes at devMode.
                if (changed.Length != record.Length)
                    return false;

                Marshal.Copy(changed, 0, devMode, changed.Length);
                return true;
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to set borderless printing for '{printerName}'", ex);
                return false;
            }
        }

        /// <summary>
        /// Whether the record asks for borderless printing; null when the driver tells neither.
        /// </summary>
        public static bool? TryGetBorderless(nint devMode, string printerName)
        {
            byte[] record = GetDriverSettings(devMode);
            if (record is null)
                return null;

            try
            {
                using var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion);
                // A ticket with no PageBorderless value, or any other value, maps to null, as do a
                // missing record and a converter error.
                return converter.ConvertDevModeToPrintTicket(record).PageBorderless switch
                {
                    PageBorderless.Borderless => true,
                    PageBorderless.None => false,
                    _ => null
                };
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to read borderless printing of '{printerName}'", ex);
                return null;
            }
        }

        /// <summary>
        /// The ticket that the saved driver settings give, when they are this printer's; else the
        /// ticket as it is.
        /// </summary>
        public static PrintTicket ApplyDriverSettings(string printerName, PrintTicket ticket, byte[] driverSettings)
        {
            if (!IsPrintersRecord(driverSettings, printerName))
                return ticket;

            try
            {
                using var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion);
                // A null ticket from the converter falls back to the one passed in.
                return converter.ConvertDevModeToPrintTicket(driverSettings) ?? ticket;
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to apply the driver settings of '{printerName}'", ex);
                return ticket;
            }
        }

        public static PrintTicket ApplyMediaType(string printerName, PrintTicket ticket, int mediaType)
        {
            // A media type of 0 or less skips the round trip and returns the ticket unchanged.
            return mediaType <= 0 ? ticket : ChangeInDevMode(printerName, ticket, pointer => TrySetMediaType(pointer, mediaType));
        }

        public static PrintTicket ApplyPaper(string printerName, PrintTicket ticket, PrinterCustomPaper paper)
        {
            return paper?.HasSize != true ? ticket : ChangeInDevMode(printerName, ticket, pointer => TrySetPaper(pointer, paper));
        }

        /// <summary>
        /// The driver's settings record for the ticket, which a GDI print job starts from.
        /// </summary>
        public static byte[] FromPrintTicket(PrintQueue queue, PrintTicket ticket)
        {
            // Unlike the other conversions, an error here is not caught and reaches the caller.
            using var converter = new PrintTicketConverter(queue.FullName, PrintTicketConverter.MaxPrintSchemaVersion);
            return converter.ConvertPrintTicketToDevMode(ticket, BaseDevModeType.UserDefault);
        }

        // Converts the ticket to the driver's record, changes it there and converts it back; a
        // failure keeps the ticket as it is.
        private static PrintTicket ChangeInDevMode(string printerName, PrintTicket ticket, Func<nint, bool> change)
        {
            try
            {
                using var converter = new PrintTicketConverter(printerName, PrintTicketConverter.MaxPrintSchemaVersion);
                byte[] record = converter.ConvertPrintTicketToDevMode(ticket, BaseDevModeType.UserDefault);
                // The original ticket comes back in three cases: the record is under 76 bytes, the
                // change declines (for example, no room for the media-type field), or the
                // converter gives null.
                return InPinned(record, change) ? converter.ConvertDevModeToPrintTicket(record) ?? ticket : ticket;
            }
            catch (Exception ex)
            {
                Log.Error($"Print: failed to change the print ticket of '{printerName}'", ex);
                return ticket;
            }
        }

        private static bool IsPrintersRecord(byte[] record, string printerName)
        {
            // At least 72 bytes are needed to read dmSize and dmDriverExtra, which also covers the
            // 64-byte device name.
            if (record is null || record.Length < DriverExtraOffset + 2 || string.IsNullOrEmpty(printerName))
                return false;

            // The record holds the device name cut to 31 characters.
            string deviceName = System.Text.Encoding.Unicode.GetString(record, 0, DeviceNameLength * 2).Split('\0')[0];
            // A printer whose name runs past 31 characters matches a record holding its first 31,
            // compared without regard to case. The two stored sizes must also add up to the
            // array's length.
            return deviceName.Length > 0 && printerName.StartsWith(deviceName, StringComparison.OrdinalIgnoreCase)
                && BitConverter.ToUInt16(record, SizeOffset) + BitConverter.ToUInt16(record, DriverExtraOffset) == record.Length;
        }

        private static int GetLength(nint devMode)
        {
            if (devMode == IntPtr.Zero)
                return 0;

            // Both sizes are unsigned 16-bit values; the casts keep a value above 32767 from
            // turning negative.
            return (ushort)Marshal.ReadInt16(devMode, SizeOffset) + (ushort)Marshal.ReadInt16(devMode, DriverExtraOffset);
        }

        // The public part is dmSize bytes; an older driver's record may end before a field.
        private static bool HasRoom(nint devMode, int offset)
        {
            // A 4-byte field at offset n needs dmSize of at least n + 4; for example, dmMediaType
            // at 196 needs 200.
            return devMode != IntPtr.Zero && (ushort)Marshal.ReadInt16(devMode, SizeOffset) >= offset + 4;
        }

        private static bool HasField(nint devMode, int fields, int offset)
        {
            // Every bit in fields must be set, not just one of them.
            return HasRoom(devMode, offset) && (Marshal.ReadInt32(devMode, FieldsOffset) & fields) == fields;
        }

        private static void SetFields(nint devMode, int fields)
        {
            // The OR keeps the bits already set, so earlier field changes stay valid.
            Marshal.WriteInt32(devMode, FieldsOffset, Marshal.ReadInt32(devMode, FieldsOffset) | fields);
        }

        private static bool InPinned(byte[] record, Func<nint, bool> change)
        {
            // 76 bytes is the least that holds dmFields, which every change sets. A null or
            // shorter array is refused without calling change.
            if (record is null || record.Length < FieldsOffset + 4)
                return false;

            // Pinning stops the garbage collector from moving the array while writes go through
            // its address. The finally releases the pin even when change throws.
            GCHandle handle = GCHandle.Alloc(record, GCHandleType.Pinned);
            try
            {
                return change(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
