/*
 * Relays mask navigation requests as events. SelectMaskMode raises NavigateToMaskMode and
 * SelectMaskTab raises NavigateMaskTab, each with the given view value. Either call does nothing
 * when no handler is subscribed.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Instruments;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    public class MaskNavigator : IMaskNavigator, IMaskTab
    {
        public event Action<NavigationToViewEnum> NavigateToMaskMode;
        public event Action<NavigationToViewEnum> NavigateMaskTab;

        public void SelectMaskMode(NavigationToViewEnum maskView)
        {
            NavigateToMaskMode?.Invoke(maskView);
        }

        public void SelectMaskTab(NavigationToViewEnum maskView)
        {
            NavigateMaskTab?.Invoke(maskView);
        }
    }
}
