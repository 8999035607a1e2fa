using System.Collections.Generic;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Tabs.Buttons;

namespace Luminar.Filters.Tabs;

/// <summary>
/// Makes the edit panel's tab buttons that the panel's layout names.
/// </summary>
public interface IFiltersTabsFactory
{
    ITabButton<IEditTabViewModel> CreateToolsButton(List<IExtendedGroupInfo> groups, string name);

    ITabButton<IEditTabViewModel> CreateEditsButton(string name);
}
