/*
 * Turns a step's tool id into a display name for analytics. An id counts as a recognised filter
 * only if ToFilterType and GetDescription turn it back into the same string. DevelopRaw gets a
 * fixed name. Other recognised filters try the factory's filter name, then the instrument name,
 * and finally the id itself. Ids that do not round-trip are returned unchanged.
 */
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Converters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;

namespace Luminar.GuidedTutorial.Helpers
{
    /// <summary>
    /// Resolves the user-facing edit-tool name shown on analytics for a guided tutorial step.
    /// </summary>
    internal static class ToolNameHelper
    {
        private const string DevelopRawToolName = "Develop RAW";

        internal static string Resolve(string toolId, IFiltersDTOFactory filtersDTOFactory)
        {
            var toolName = toolId;
            var filterType = toolId.ToFilterType();

            // The comparison is exact, so an id that parses to a filter type with a different
            // description is treated as unknown.
            if (filterType.GetDescription() == toolId)
            {
                return filterType == FilterType.DevelopRaw
                    ? DevelopRawToolName
                    : ResolveKnownToolName(toolId, filterType, filtersDTOFactory);
            }

            return toolName;
        }

        private static string ResolveKnownToolName(
            string toolId,
            FilterType filterType,
            IFiltersDTOFactory filtersDTOFactory)
        {
            var filterName = filtersDTOFactory.GetFilterNameOriginal(filterType);

            // A factory name equal to the enum member's own name does not count as a real display
            // name, so the instrument name is tried next.
            if (filterName != filterType.ToString())
            {
                return filterName;
            }

            var instrumentName = FilterTypeToInstrumentNameConverter.GetInstrumentNameOriginal(filterType);

            return string.IsNullOrEmpty(instrumentName) ? toolId : instrumentName;
        }
    }
}
