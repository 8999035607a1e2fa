/*
 * Wraps a filter item so its enabled state can be switched from outside through UpdateEnabled. The
 * expandable variant differs only by declaring no margin in its display attribute.
 */
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels
{
    [FilterItemDisplay(Margin = FilterItemMargin.NoMargin)]
    public class ConditionalEnabledExpandableItemWrapper : ConditionalEnabledItemWrapper
    {
        public ConditionalEnabledExpandableItemWrapper(IFilterItem item) : base(item) { }
    }

    public class ConditionalEnabledItemWrapper : BaseFilterItem
    {
        public IFilterItem Item { get; }

        private bool _isEnabled = true;
        public bool IsEnabled
        {
            get => _isEnabled;
            // Raises the change notification on every set, even when the value is unchanged.
            private set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public ConditionalEnabledItemWrapper(IFilterItem item) { Item = item; }

        public void UpdateEnabled(bool isEnabled) { IsEnabled = isEnabled; }
    }
}
