/*
 * A toggle backed by one effect that shows or hides a nested list of filter items. A change to the
 * effect's value raises ItemsVisible, so the view shows the children while the effect reads as
 * true. The same effect also drives the Texture toggle, and Reset returns the switch and its
 * children to their defaults.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Core.Interfaces.Filters;
using Common.Files.Interfaces;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Common.Localizer.Helpers;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;
using Luminar.Filters.ViewModels.Buttons;
using Common;
using Common.Browser.Interfaces;
using Common.Catalogs.Localizer.Enums;
using Common.Catalogs.Models;
using Common.Core;
using Common.Core.Interfaces;
using Common.DiscoverPhotoProject.Enums;
using Common.DiscoverPhotoProject.TransferModels;
using Common.Editor.Profiles.Interfaces;
using Common.Enums.Analytics;
using Common.Infrastructure;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.EventsArgs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Luminar;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Analytics;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.TransferModels;
using Common.MacAppStore;
using Common.UI;
using Common.UI.Commands;
using Luminar.Filters.Helpers;
using Luminar.Filters.Logics;
namespace Luminar.Filters.ViewModels
{
    public class ItemsEnablingSwitchViewModel : BaseFilterItem, IResettableFilterItem
    {
        /// <summary>
        /// The switch's own effect; ItemsVisible treats a null model as off.
        /// </summary>
        private readonly EffectModel _effectModel;
        private readonly FilterModel _filterModel;

        public string Title { get; }

        public ObservableCollection<IFilterItem> Items { get; }

        public ToggleSwitchViewModel Texture { get; }
        
        /// <summary>
        /// True only when the effect's value converts to true; a missing effect model gives false.
        /// </summary>
        public bool ItemsVisible => _effectModel?.Value.ToBool() ?? false;

        public ItemsEnablingSwitchViewModel(FilterModel filterModel, 
                                            string title,
                                            EffectModel effectModel, 
                                            IEnumerable<IFilterItem> items)
        {
            Title = title.Translate();
            Items = new ObservableCollection<IFilterItem>(items);
            _filterModel = filterModel;
            _effectModel = effectModel;
            // Each change to the effect value re-raises ItemsVisible, so the nested items appear
            // or hide with the switch.
            effectModel.ValueChanged += OnEffectValueChanged;
            Texture = new ToggleSwitchViewModel(effectModel);
        }

        
        private void OnEffectValueChanged() => RaisePropertyChanged(nameof(ItemsVisible));

        /// <summary>
        /// Resets the switch effect first, then each child. Resettable children, such as nested
        /// switches, reset themselves. For any other item, the effect matching its parameter name
        /// is set back to its default, and children whose name finds no effect are left alone.
        /// </summary>
        public void Reset()
        {
            _effectModel.Reset();

            foreach (var item in Items)
            {
                if (item is IResettableFilterItem resettableFilterItem)
                {
                    resettableFilterItem.Reset();
                    continue;
                }

                var effectModel = _filterModel.GetEffect(item.GetParamName());
                effectModel?.UpdateValue(effectModel.DefaultValue);
            }
        }
    }
}
