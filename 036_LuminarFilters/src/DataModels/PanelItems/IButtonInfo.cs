using Common.Infrastructure.Enums;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;

namespace Luminar.Filters.DataModels.PanelItems
{
    /// <summary>
    /// One button of the edit panel's layout, which makes its tab button.
    /// </summary>
    public interface IButtonInfo
    {
        ButtonType Identifier { get; }

        string Hint { get; }

        IFiltersTabsFactory TabsFactory { get; set; }

        ITabButton<IEditTabViewModel> Create();
    }
}
