using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Filters
{
    /// <summary>
    /// Which filters, and the tools they are made of, the licence and installed extensions leave
    /// unavailable.
    /// </summary>
    public interface IFiltersAvailabilityProvider
    {
        IReadOnlyList<FilterType> NotSupportedFilters { get; }

        IReadOnlyList<string> NotSupportedToolsNames { get; }

        IReadOnlyList<string> NotSupportedExtensionToolsNames { get; }

        IReadOnlyList<string> NotSupportedFeatureToolsNames { get; }

        IReadOnlyList<FilterType> NotSupportedLiteVersionFilters { get; }

        /// <summary>
        /// Raised when the list of unavailable filters changes.
        /// </summary>
        event Action NotSupportedFiltersUpdated;

        /// <summary>
        /// Limits the edit tools to those a guided tutorial plays; null lifts the limit.
        /// </summary>
        void SetTutorialTools(IReadOnlyCollection<string> toolIds);

        /// <summary>
        /// The variant of the filter that this program offers in its place.
        /// </summary>
        FilterType GetActiveFilterType(FilterType filterType);

        /// <summary>
        /// The crop tool that this program offers for the crop's variants.
        /// </summary>
        FilterType GetActiveCropFilterType();
    }
}
