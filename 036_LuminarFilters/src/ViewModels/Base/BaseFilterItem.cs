/*
 * Gives filter items neutral defaults (no parameter name, always visible, not raw, no sub-items,
 * SetIsVisible ignored) so subclasses override only what they need, and passes visibility checks
 * down the item tree.
 */
using System.Collections.Generic;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.MVVM;
using Luminar.Filters.Interfaces;

namespace Luminar.Filters.ViewModels.Base
{
    public abstract class BaseFilterItem : ObservableItem, IFilterItem
    {
        public virtual string GetParamName()
        {
            return null;
        }

        public virtual bool GetIsVisible(LayerInfo layerInfo)
        {
            return true;
        }

        public virtual bool IsRaw => false;

        public virtual void SetIsVisible(bool isVisible)
        {
        }

        public virtual bool IsEnabled { get; set; }

        public virtual List<IFilterItem> GetSubItems()
        {
            return new List<IFilterItem>();
        }

        /// <summary>
        /// The items of a section are checked with it.
        /// </summary>
        public virtual void CheckVisibilityElements()
        {
            // Recursion stops at items whose GetSubItems keeps the default empty list, and null
            // entries are skipped.
            foreach (var item in GetSubItems())
            {
                item?.CheckVisibilityElements();
            }
        }
    }
}
