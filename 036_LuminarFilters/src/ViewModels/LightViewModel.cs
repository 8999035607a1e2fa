using System.Collections.Generic;
using System.Collections.ObjectModel;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.Buttons;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// One light of the studio light tool: its number, the button that switches it on and off,
    /// and its controls.
    /// </summary>
    public class LightViewModel : BaseFilterItem
    {
        private bool _isSelected;

        public LightViewModel(FilterModel filterModel, LightButtonViewModel enableButton, IEnumerable<IFilterItem> items)
        {
            EnableButton = enableButton;
            Items = new ObservableCollection<IFilterItem>(items);
        }

        /// <summary>
        /// The light's number among the tool's lights.
        /// </summary>
        public int Index { get; set; }

        public LightButtonViewModel EnableButton { get; }

        public ObservableCollection<IFilterItem> Items { get; }

        /// <summary>
        /// Whether the light is on.
        /// </summary>
        public bool IsLightVisible => EnableButton?.Value ?? false;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
