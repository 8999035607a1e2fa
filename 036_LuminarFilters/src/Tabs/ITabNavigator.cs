using System;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs;

/// <summary>
/// Moves between tab contents and reports the tab reached through Navigated.
/// </summary>
public interface ITabNavigator<T> where T : ITabContent
{
    event Action<T> Navigated;

    /// <summary>
    /// Raised when a content asks to go back to the tab it was reached from.
    /// </summary>
    event Action BackNavigated;

    void Navigate(T tabContent);

    bool CanNavigate();
}
