/*
 * Reads ICC colour-profile files from disk to get their device class from the 128-byte header and
 * a readable description from the tag data. TryReadDeviceClass reads only the header and returns
 * the class only when the signature, the declared size and the class all pass its checks.
 * IsPrinterProfile compares that result with "prtr". TryReadDescription loads the whole file,
 * finds the "desc" entry in the tag table after the header through FindTag, and decodes it with
 * ReadText. All numbers are big-endian, and exceptions are logged and turned into a null result.
 */
using Common.Infrastructure.Logics.Loggers;
using System;
using System.Buffers.Binary;
using System.IO;
using System.Linq;
using System.Text;

namespace Luminar.UI.Services
{
    // Minimal read-only ICC profile parsing - only what printer-profile detection needs
    public static class IccProfileReader
    {
        public const string PrinterDeviceClass = "prtr";

        private const int HeaderSize = 128;
        private const int DeviceClassOffset = 12;
        private const int SignatureOffset = 36;
        private const string ProfileFileSignature = "acsp";
        private const int TagEntrySize = 12;
        /// <summary>
        /// Only these classes pass TryReadDeviceClass; any other class yields null.
        /// </summary>
        private static readonly string[] OutputDeviceClasses = { PrinterDeviceClass, "mntr", "spac" };

        public static string? TryReadDescription(string filePath)
        {
            try
            {
                var tag = FindTag(File.ReadAllBytes(filePath), "desc");
                if (tag.IsEmpty)
                {
                    return null;
                }

                var result = ReadText(tag);
                // Trimming drops the NUL terminator and padding stored inside the tag text.
                return string.IsNullOrWhiteSpace(result) ? null : result.Trim('\0', ' ');
            }
            catch (Exception ex)
            {
                Log.Error("Print: failed to read the description of the ICC profile " + filePath, ex);
                return null;
            }
        }

        public static bool IsPrinterProfile(string filePath)
        {
            return string.Equals(TryReadDeviceClass(filePath), PrinterDeviceClass, StringComparison.OrdinalIgnoreCase);
        }

        public static string? TryReadDeviceClass(string? filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            try
            {
                // FileShare.ReadWrite lets the profile be opened even while another handle has it
                // open for writing.
                using var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                // A shorter file cannot hold a header, and ReadExactly would throw on it.
                if (stream.Length < HeaderSize)
                {
                    return null;
                }

                var header = new byte[HeaderSize];
                stream.ReadExactly(header);

                // The first four header bytes hold the declared size of the whole profile.
                var profileSize = BinaryPrimitives.ReadUInt32BigEndian(header);
                var signature = Encoding.ASCII.GetString(header, SignatureOffset, 4);
                var deviceClass = Encoding.ASCII.GetString(header, DeviceClassOffset, 4);

                // The declared size must lie between the header size and the real file length, so
                // a truncated file is rejected.
                var isValid = signature == ProfileFileSignature
                    && profileSize >= HeaderSize
                    && profileSize <= stream.Length
                    && OutputDeviceClasses.Contains(deviceClass);

                return isValid ? deviceClass : null;
            }
            catch (Exception ex)
            {
                Log.Error("Print: failed to read the ICC profile " + filePath, ex);
                return null;
            }
        }

        private static ReadOnlySpan<byte> FindTag(byte[] data, string signature)
        {
            // The tag count follows the header at byte 128. Twelve-byte entries (signature,
            // offset, size) start at byte 132, so entry i = 2 sits at 156.
            var tagCount = ReadInt32(data, HeaderSize);

            for (var i = 0; i < tagCount; i++)
            {
                var entry = 132 + i * TagEntrySize;
                if (Encoding.ASCII.GetString(data, entry, 4) != signature)
                {
                    continue;
                }

                // Offset and size count from the start of the file. A range past the end makes
                // AsSpan throw, and TryReadDescription catches that.
                return data.AsSpan(ReadInt32(data, entry + 4), ReadInt32(data, entry + 8));
            }

            return ReadOnlySpan<byte>.Empty;
        }

        // desc (ICC v2) holds ASCII text, mluc (ICC v4) holds UTF-16BE records; the first record is read
        private static string? ReadText(ReadOnlySpan<byte> tag)
        {
            // The first four bytes give the tag type. For "desc", the ASCII length is at byte 8
            // and the text starts at 12. For "mluc", the first record's byte length is at 20 and
            // its offset from the tag start is at 24.
            return Encoding.ASCII.GetString(tag[..4]) switch
            {
                "desc" => Encoding.ASCII.GetString(tag.Slice(12, ReadInt32(tag, 8))),
                "mluc" => Encoding.BigEndianUnicode.GetString(tag.Slice(ReadInt32(tag, 24), ReadInt32(tag, 20))),
                _ => null,
            };
        }

        private static int ReadInt32(ReadOnlySpan<byte> data, int offset)
        {
            return (int)BinaryPrimitives.ReadUInt32BigEndian(data.Slice(offset, 4));
        }
    }
}
