using System;

namespace Common.Infrastructure.Common.Extensions
{
    public static class StringExtensions
    {
        public static bool EqualsIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the string is a GUID, with or without braces or hyphens.
        /// </summary>
        public static bool IsGuid(this string value)
        {
            return Guid.TryParse(value, out _);
        }

        /// <summary>
        /// True when the string holds something other than white space.
        /// </summary>
        public static bool HasText(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
