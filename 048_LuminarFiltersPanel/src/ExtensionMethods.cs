/*
 * Adds a substring test on strings whose comparison defaults to current-culture, case-insensitive
 * matching.
 */
using System;

namespace Luminar.FiltersPanel
{
    public static class ExtensionMethods
    {
        public static bool CaseInsensitiveContains(this string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            return text.IndexOf(value, stringComparison) >= 0;
        }
    }
}
