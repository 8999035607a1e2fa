/*
 * Formats a byte count as a whole-number string in B, KB, MB or GB using 1024-based units, and its
 * ulong overload reuses the long version.
 */
using System;

namespace Luminar.Core.Helpers
{
    public static class FileSizeHelper
    {
        public const long BytesInKB = 1024;
        public const long BytesInMB = 1048576;
        public const long BytesInGB = 1073741824;

        public static string ToString(long sizeInBytes)
        {
            // Negative sizes print as zero bytes.
            if (sizeInBytes < 0)
            {
                return "0 B";
            }
            if(sizeInBytes < BytesInKB)
            {
                return $"{sizeInBytes} B";
            }
            if(sizeInBytes < BytesInMB)
            {
                // Truncation drops the fraction, so 1536 bytes gives 1.5 and prints "1 KB".
                return $"{Math.Truncate((double) sizeInBytes / BytesInKB)} KB";
            }
            if(sizeInBytes < BytesInGB)
            {
                return $"{Math.Truncate((double) sizeInBytes / BytesInMB)} MB";
            }

            // GB is the largest unit, so 2048 GB prints as "2048 GB".
            return $"{Math.Truncate((double) sizeInBytes / BytesInGB)} GB";
        }

        public static string ToString(ulong sizeInBytes)
        {
            return ToString((long) sizeInBytes);
        }
    }
}
