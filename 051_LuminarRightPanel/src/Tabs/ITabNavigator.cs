/*
 * Declares navigating to a tab, a check on whether navigation is allowed, and an event carrying
 * the tab.
 */
using System;
using Luminar.RightPanel.Tabs.Content.Interfaces;

namespace Luminar.RightPanel.Tabs
{
    public interface ITabNavigator<T> where T : ITabContent
    {
        event Action<T> Navigated;

        void Navigate(T tabContent);
        bool CanNavigate();
    }
}
