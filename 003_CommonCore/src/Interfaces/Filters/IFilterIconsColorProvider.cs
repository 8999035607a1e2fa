using Common.Core.DataModels;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
    /// <summary>
    /// The colour ("#RRGGBB") of the icon of the filter at index in its group of totalCount.
    /// </summary>
    public interface IFilterIconsColorProvider
    {
        string GetIconColor(FilterGroupType filterGroupType, int totalCount, int index);

        string GetIconColor(IconColor iconColor);
    }
}
