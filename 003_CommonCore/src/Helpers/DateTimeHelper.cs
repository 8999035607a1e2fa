using System;
using System.IO;

namespace Common.Core.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Now, as a Unix timestamp in seconds.
        /// </summary>
        public static long GetTimeStamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// The local time of a Unix timestamp in seconds; with no timestamp (0), the time the file
        /// at filePath was last written, or the earliest date when there is no such file.
        /// </summary>
        public static DateTime GetDateTimeFromUnixSeconds(long seconds, string filePath)
        {
            if (seconds != 0)
            {
                return DateTimeOffset.FromUnixTimeSeconds(seconds).LocalDateTime;
            }
            return !string.IsNullOrEmpty(filePath) && File.Exists(filePath) ? File.GetLastWriteTime(filePath) : DateTime.MinValue;
        }
    }
}
