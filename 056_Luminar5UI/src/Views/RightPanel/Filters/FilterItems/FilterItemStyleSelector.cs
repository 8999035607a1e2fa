/*
 * Picks one of four styles for a filter list item from the margin in the item type's
 * FilterItemDisplayAttribute and from whether the item is first in its parent ItemsControl. The
 * four Style properties are set from outside and returned as they are.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Luminar.Filters;
using Luminar.Filters.ViewModels;


namespace Luminar5.UI.Views.RightPanel.Filters.FilterItems
{
    public class FilterItemStyleSelector : StyleSelector
    {
        #region Overrides

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item != null)
            {
                var attr = item.GetType().GetCustomAttributes(typeof(FilterItemDisplayAttribute), true)?.FirstOrDefault() as FilterItemDisplayAttribute;
                var parentItemControl = ItemsControl.ItemsControlFromItemContainer(container as DependencyObject);

                // A missing attribute, or a margin ordered below NoOffset, takes the offset
                // styles; otherwise the no-offset ones apply.
                if (attr == null || attr.Margin < FilterItemMargin.NoOffset)
                {
                    // Only a first item that is not an ExpandableFilterItemViewModel gets the
                    // first-item offset style.
                    if (parentItemControl.Items[0] != item || item is ExpandableFilterItemViewModel)
                        return OffsetItemStyle;
                    else
                        return OffsetItemStyleForFirstNonExpandableItem;
                }
                else
                {
                    // The first-item no-offset style needs first position and a margin above
                    // NoOffset; a first item with exactly NoOffset gets the plain style.
                    if (parentItemControl.Items[0] != item || attr.Margin == FilterItemMargin.NoOffset)
                        return NoOffsetItemStyle;
                    else
                        return NoOffsetItemStyleForFirstNonExpandableItem;
                }
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region Public properties

        public Style OffsetItemStyle { get; set; }

        public Style OffsetItemStyleForFirstNonExpandableItem { get; set; }

        public Style NoOffsetItemStyle { get; set; }

        public Style NoOffsetItemStyleForFirstNonExpandableItem { get; set; }

        #endregion
    }
}
