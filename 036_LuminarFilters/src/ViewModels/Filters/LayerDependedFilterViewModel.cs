/*
 * Filter view model whose item list depends on the current layer info. Items for each distinct
 * LayerInfo are built once and cached, keeping only the base items visible for that layer. When
 * every kept item is an expandable or margin row, the list is flattened to the first expandable's
 * children. UpdateLayerInfo swaps the info, passes it to the model and raises a change on Items so
 * bindings read the matching cached list. With no layer info, Items is an empty collection.
 */
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Brush.ViewModels;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.UI.ViewModels.BrushSettings;
using Common.Web.Interfaces;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;

namespace Luminar.Filters.ViewModels.Filters
{
    public class LayerDependedFilterViewModel : FilterViewModel
    {
        private readonly ObservableCollection<IFilterItem> _empty = new ObservableCollection<IFilterItem>();
        /// <summary>
        /// Keyed by LayerInfo value, and no entry is removed here, so returning to an earlier layer
        /// info reuses the same item instances.
        /// </summary>
        private readonly ConcurrentDictionary<LayerInfo, ObservableCollection<IFilterItem>> _itemsCache = new ConcurrentDictionary<LayerInfo, ObservableCollection<IFilterItem>>();
        private readonly FilterModel _filterModel;
        private LayerInfo? _layerInfo;

        /// <summary>
        /// Every read goes through the cache, so the base collection is not returned directly.
        /// </summary>
        public override ObservableCollection<IFilterItem> Items => GetItems();

        public LayerDependedFilterViewModel(
            FilterModel filterModel,
            PaintBrushSettingsViewModel settingsViewModel,
            RadialSettingsViewModel radialSettingsViewModel,
            INavigationManager navigationManager,
            IInstrumentCollapser collapser,
            BaseBrushSettingsViewModel linearSettingsViewModel,
            BaseBrushSettingsViewModel horizonSettingsViewModel,
            LayerInfo? layerInfo,
            IMaskNavigator maskNavigator,
            ICommonSettings commonSettings,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo)
            : base(
                filterModel,
                settingsViewModel,
                radialSettingsViewModel,
                navigationManager,
                collapser,
                linearSettingsViewModel,
                horizonSettingsViewModel,
                maskNavigator,
                commonSettings,
                featuresDiscoverabilityHelper,
                freemiumFeatureHelper,
                applicationInfo)
        {
            _layerInfo = layerInfo;
            _filterModel = filterModel;
        }

        public void UpdateLayerInfo(LayerInfo layerInfo)
        {
            _layerInfo = layerInfo;
            _filterModel.UpdateLayerInfo(layerInfo);

            RaisePropertyChanged(nameof(Items));
        }

        private ObservableCollection<IFilterItem> GetItems()
        {
            if (_layerInfo is not null)
            {
                // ConcurrentDictionary.GetOrAdd may run CreateItems more than once under a race,
                // but only one result is stored and returned.
                return _itemsCache.GetOrAdd(_layerInfo.Value, CreateItems);
            }

            return _empty;
        }

        private ObservableCollection<IFilterItem> CreateItems(LayerInfo layerInfo)
        {
            // Starts from the base class's freshly created items and keeps those GetIsVisible
            // accepts for this layer.
            var items = CreateItems()
                .Where(x => x.GetIsVisible(layerInfo))
                .ToArray();

            // Example: a margin row plus one expandable becomes that expandable's children. An
            // empty array also passes All, but with no expandable it falls through and returns an
            // empty collection.
            if (items.All(x => x is null || x is ExpandableFilterItemViewModel || x is MarginItemViewModel))
            {
                var expandable = (ExpandableFilterItemViewModel)items.FirstOrDefault(y => y is ExpandableFilterItemViewModel);

                if (expandable != null)
                {
                    return expandable.Items.ToObservableCollection();
                }
            }

            return items.ToObservableCollection();
        }
    }
}
