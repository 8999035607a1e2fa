using System;
using Common.Infrastructure.Enums;

namespace Common.Core.Storages
{
    /// <summary>
    /// The identifiers filters are written under in documents and presets.
    /// </summary>
    public static class FilterNamesCollection
    {
        public static string ToString(Filters filter)
        {
            return filter.ToString();
        }

        public static string ToString(FilterType filterType)
        {
            return filterType.ToString();
        }

        /// <summary>
        /// The filter written under the identifier, or null for an unknown identifier.
        /// </summary>
        public static Filters? FromString(string identifier)
        {
            return Enum.TryParse(identifier, out Filters filter) && Enum.IsDefined(filter) ? filter : null;
        }
    }
}
