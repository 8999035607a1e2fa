using System.Collections.Generic;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// The views in which the side panels are hidden.
    /// </summary>
    public interface IPanelsVisibilitySettings
    {
        List<NavigationToViewEnum> ModesToHidePanels { get; }
    }
}
