using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Instruments
{
    /// <summary>
    /// Passes on a choice of mask mode or mask tab to the panel that shows it.
    /// </summary>
    public interface IMaskNavigator
    {
        event Action<NavigationToViewEnum> NavigateToMaskMode;

        void SelectMaskMode(NavigationToViewEnum maskView);

        void SelectMaskTab(NavigationToViewEnum maskView);
    }
}
