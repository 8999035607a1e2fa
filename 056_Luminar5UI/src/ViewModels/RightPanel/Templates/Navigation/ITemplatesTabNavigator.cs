using Luminar.Filters.Tabs;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    /// <summary>
    /// Navigation between the presets panel's tabs (collections, a collection's details, the user
    /// collections): the tab container that subscribes switches the page.
    /// </summary>
    public interface ITemplatesTabNavigator : ITabNavigator<ITemplatesTabViewModel>
    {
    }
}
