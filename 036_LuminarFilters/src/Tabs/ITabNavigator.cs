using System;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs;

/// <summary>
/// Moves between tab contents and reports the tab reached through Navigated.
/// </summary>
public interface ITabNavigator<T> where T : ITabContent
{
    event Action<T> Navigated;

    void Navigate(T tabContent);

    bool CanNavigate();
}
