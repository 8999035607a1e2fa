/*
 * Represents one selectable filter choice with a label and a value, plus a selection flag whose
 * changes are reported to the owning group through the callback given at construction.
 */
using System;
using Common.MVVM;

namespace Luminar.GuidedTutorial.ViewModels
{
    public class FilterOptionViewModel : ObservableItem
    {
        public string Label { get; }
        public object Value { get; }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The callback runs only on a real change, when SetProperty returns true;
                // assigning the current value does nothing.
                if (SetProperty(ref _isSelected, value))
                    _onChanged?.Invoke();
            }
        }

        private readonly Action _onChanged;

        public FilterOptionViewModel(string label, object value, Action onChanged)
        {
            Label = label;
            Value = value;
            _onChanged = onChanged;
        }
    }
}
