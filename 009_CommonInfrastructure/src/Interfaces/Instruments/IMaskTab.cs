using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Instruments
{
    /// <summary>
    /// Tells the masking panel which mask tab to show.
    /// </summary>
    public interface IMaskTab
    {
        event Action<NavigationToViewEnum> NavigateMaskTab;
    }
}
