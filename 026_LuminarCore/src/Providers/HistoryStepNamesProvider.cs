/*
 * Builds history step names for deleted filters. The pattern is translated before string.Format
 * inserts the filter or layer name at {0}, so the name itself is never translated.
 */
using Common.Core.Interfaces.History;
using Common.Localizer.Helpers;

namespace Luminar.Core.Providers
{
    public class HistoryStepNamesProvider : IHistoryStepNamesProvider
    {
        public string GetDeleteFilterText(string deletedFilterName)
        {
            return string.Format("Filter {0}: Deleted".Translate(), deletedFilterName);
        }

        public string DeleteAllFiltersText(string layerName)
        {
            return string.Format("{0}: Deleted all filters".Translate(), layerName);
        }
    }
}
