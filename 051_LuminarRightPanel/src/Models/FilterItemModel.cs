/*
 * An immutable pair of a filter type and its display name, offered as one choice in the add-filter
 * list.
 */
using Common.Infrastructure.Enums;

namespace Luminar.RightPanel.Models
{
    public class FilterItemModel
    {
        public FilterType FilterType { get; }
        public string Name { get; }

        public FilterItemModel(FilterType filterType, string name)
        {
            FilterType = filterType;
            Name = name;
        }
    }
}
