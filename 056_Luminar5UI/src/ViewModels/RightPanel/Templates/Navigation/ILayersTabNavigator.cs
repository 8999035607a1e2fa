/*
 * Navigates layers tab content: it inherits tab navigation over that content, adds a step back,
 * and opens details for an overlay filter.
 */
using Luminar.Filters.Tabs;
using Luminar4.Filters.Models.Filters;
using Luminar5.UI.ViewModels.LeftPanel.Base;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Navigation
{
    public interface ILayersTabNavigator : ITabNavigator<BaseLayersTabContent>
    {
        void NavigateBack();
        void NavigateToOverlayDetails(OverlayFilterModel filter);
    }
}
