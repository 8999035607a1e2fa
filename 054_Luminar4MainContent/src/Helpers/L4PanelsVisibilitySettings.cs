/*
 * Supplies, through IPanelsVisibilitySettings, the fixed set of navigation modes in which panels
 * are hidden.
 */
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;

namespace Luminar4.MainContent.Helpers
{
    internal class L4PanelsVisibilitySettings : IPanelsVisibilitySettings
    {
        /// <summary>
        /// Each instance builds its own list once, and the property has no setter. The List itself
        /// can still be changed by anyone holding it, and such changes affect every later read on
        /// that instance.
        /// </summary>
        public List<NavigationToViewEnum> ModesToHidePanels { get; } = new List<NavigationToViewEnum>()
        {
            NavigationToViewEnum.None,
            NavigationToViewEnum.ImageBrowser,
            NavigationToViewEnum.FiltersAppliedImageList,
            NavigationToViewEnum.UserCatalog,
            NavigationToViewEnum.RecentCatalog,
            NavigationToViewEnum.PanoramaStitching,
            NavigationToViewEnum.RemoveOutliner,
            NavigationToViewEnum.MaskAI,
            NavigationToViewEnum.FaceAI,
            NavigationToViewEnum.AggregatedSmartFilters
        };
    }
}
