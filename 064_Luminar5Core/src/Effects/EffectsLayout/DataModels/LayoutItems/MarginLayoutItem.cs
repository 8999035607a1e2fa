/*
 * Layout item for vertical spacing that is built in code through its constructor, since no case of
 * the layout converter produces it. Its offset cannot change after construction.
 */
using Luminar.Filters.ViewModels;

namespace Luminar5.Core.Effects.EffectsLayout.DataModels.LayoutItems
{
    public class MarginLayoutItem : LayoutItem
    {
        public MarginItemsEnum VerticalOffset { get; }

        public MarginLayoutItem(MarginItemsEnum verticalOffset)
        {
            VerticalOffset = verticalOffset;
        }
    }
}
