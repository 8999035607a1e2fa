/*
 * Passes tab navigation on to subscribers. Navigate raises Navigated with the content,
 * NavigateBack raises BackNavigated, and CanNavigate reports only whether anything has subscribed
 * to Navigated.
 */
using System;
using Luminar.Filters.Tabs;

namespace Luminar5.UI.ViewModels.RightPanel.Masking
{
    public class MaskingTabNavigator : ITabNavigator<BaseMaskingTabContent>
    {
        public event Action<BaseMaskingTabContent> Navigated;
        public event Action BackNavigated;
        public void Navigate(BaseMaskingTabContent tabContent)
        {
            Navigated?.Invoke(tabContent);
        }

        public void NavigateBack()
        {
            BackNavigated?.Invoke();
        }

        public bool CanNavigate()
        {
            return Navigated != null;
        }
    }
}
