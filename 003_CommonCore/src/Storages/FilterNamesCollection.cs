using System;
using Common.Infrastructure.Enums;

namespace Common.Core.Storages
{
    /// <summary>
    /// The identifiers filters are written under in documents and presets.
    /// </summary>
    public static class FilterNamesCollection
    {
        /// <summary>
        /// The name the filters' descriptions know the filter by.
        /// </summary>
        public static string ToFiltersName(Filters filter)
        {
            return ToString(filter);
        }

        /// <summary>
        /// The filter a description's identifier names; an unknown identifier throws.
        /// </summary>
        public static Filters ToFilterNamesEnum(string identifier)
        {
            return FromString(identifier) ?? throw new ArgumentException("Unknown filter: " + identifier, nameof(identifier));
        }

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
