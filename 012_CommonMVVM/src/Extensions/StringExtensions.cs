/*
 * Returns null for null or empty strings, and any other string unchanged.
 */
using System.Windows;

namespace Common.MVVM.Extensions
{
    public static class StringExtensions
    {
        public static string NullIfEmpty(this string str)
        {
            return string.IsNullOrEmpty(str) ? null : str;
        }
    }
}
