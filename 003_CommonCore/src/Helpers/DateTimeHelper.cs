using System;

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
    }
}
