/*
 * Lists the fixed navigation modes in which panels are to be hidden: the edit view and its tool
 * and pack categories, exposed through IPanelsVisibilitySettings. The property has only a getter,
 * but the list itself can still be changed by callers.
 */
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using System.Collections.Generic;

namespace Luminar5.UI.Helpers
{
    internal class L5PanelsVisibilitySettings : IPanelsVisibilitySettings
    {
        public List<NavigationToViewEnum> ModesToHidePanels { get; } =
        [
            NavigationToViewEnum.Edit,
            NavigationToViewEnum.Presets,
            NavigationToViewEnum.Filters,
            NavigationToViewEnum.Adjust,
            NavigationToViewEnum.Essential,
            NavigationToViewEnum.Lab,
            NavigationToViewEnum.Details,
            NavigationToViewEnum.HDR,
            NavigationToViewEnum.Abstract,
            NavigationToViewEnum.Drama,
            NavigationToViewEnum.Explore,
            NavigationToViewEnum.FusionPack,
            NavigationToViewEnum.NaturePack,
            NavigationToViewEnum.Radiance,
        ];
    }
}
