using System.Collections.Generic;

namespace Luminar.Filters.DataModels.PanelItems
{
    /// <summary>
    /// A button of the layout whose tab shows groups of tools.
    /// </summary>
    public interface IExtendedButtonInfo : IButtonInfo
    {
        List<IExtendedGroupInfo> Items { get; }
    }
}
