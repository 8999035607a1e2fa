using System;

namespace Common.Infrastructure.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value itself, or ArgumentNullException naming the argument when it is null.
        /// </summary>
        public static T OrThrowIfNull<T>(this T value, string name = null)
            where T : class
        {
            return value ?? throw new ArgumentNullException(name);
        }

        /// <summary>
        /// ArgumentNullException naming the argument when the value is null.
        /// </summary>
        public static void VerifyNotNull<T>(this T value, string name = null)
            where T : class
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        /// <summary>
        /// Whether the value is none of the given values.
        /// </summary>
        public static bool NotIn<T>(this T value, params T[] values)
        {
            return Array.IndexOf(values, value) < 0;
        }
    }
}
