/*
 * Presents one group of filters, chosen by FilterGroupType, as a right-panel tab and binds each
 * filter view model to the current layer's data. SetCurrentLayer drives the refresh in order: it
 * builds the group's filter data for the layer, rebuilds the views, and binds each model to an
 * existing non-local filter or a new default. It then recolors the icons. Filter, effect and group
 * changes from the base class raise HighlightChanged, so listeners can re-read IsHighlighted. A
 * static last-changed filter id limits the analytics event to the first edit of each filter in a
 * run of edits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Events.DocumentEvents;
using Luminar.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels;
using Luminar.RightPanel.ViewModels.TabButtons;
using Luminar.RightPanel.Tabs.Content.Interfaces;
using Common.Localizer.Helpers;

namespace Luminar.RightPanel.ViewModels.Tabs
{
    [DebuggerDisplay("Type = {Type}")]
    public class FiltersTabViewModel : BaseFiltersGroupViewModel, IEditTabViewModel, ITabContent<FilterGroupType>
    {
        /// <summary>
        /// Static, so it is shared by every instance; an edit in another group's tab also counts as
        /// a switch of filter.
        /// </summary>
        private static uint _lastChangedFilterId;
        private readonly IFilterIconsColorProvider _filterIconsColorProvider;
        public event Action HighlightChanged;
        public event Action<bool> VisibilityChanged;
        public FilterGroupType Type { get; }
        public string TypeName { get; }
        public bool IsSelected { get; set; }
        /// <summary>
        /// Recomputed on every read from the current items, true when at least one item is
        /// highlighted; nothing is cached.
        /// </summary>
        public bool IsHighlighted => GetItemsData().Any(x => x.IsHighlighted);
        protected IFiltersDTOFactory FiltersDTOFactory { get; }

        public FiltersTabViewModel(
            LuminarContainer container,
            IFiltersDTOFactory filtersDTOFactory,
            IFiltersFactory filtersFactory,
            IEffectsFactory effectsFactory,
            FilterGroupType type,
            ICollapser collapser,
            IFilterIconsColorProvider filterIconsColorProvider)
            : base(container, filtersFactory, effectsFactory, collapser)
        {
            Type = type;
            TypeName = GetTypeName(type);
            FiltersDTOFactory = filtersDTOFactory;
            _filterIconsColorProvider = filterIconsColorProvider;
        }

        /// <summary>
        /// A null layer runs only UpdateLayerInfo, which is empty here, and leaves the filters
        /// already bound. Views are rebuilt before InitFilters binds data to them, and
        /// AddInstruments comes after both so the icon colors land on the new items.
        /// </summary>
        public virtual void SetCurrentLayer(ILayer currentLayer)
        {
            UpdateLayerInfo(currentLayer);
            if (currentLayer != null)
            {
                var filters = FiltersDTOFactory.CreateFilters(Type, currentLayer);

                ReinitFilters(filters, currentLayer);
                InitFilters(currentLayer.FiltersGroup, currentLayer);
                AddInstruments();
                RaiseHighlightChanged();
            }
        }

        public void RaiseHighlightChanged() => HighlightChanged?.Invoke();

        public void UpdateLayerInfo(ILayer currentLayer)
        {
        }

        public virtual Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode)
        {
            return Task.CompletedTask;
        }

        public virtual void OnNavigateTo()
        {
        }

        public virtual void OnNavigateFrom()
        {
        }

        /// <summary>
        /// The base handling runs first, so the highlight state is read after the group has been
        /// applied.
        /// </summary>
        protected override void OnFiltersGroupChanged(uint idLayer, IFiltersGroupDTO filtersGroup, IFilterDTO scrollToFilter)
        {
            base.OnFiltersGroupChanged(idLayer, filtersGroup, scrollToFilter);
            RaiseHighlightChanged();
        }

        protected virtual void ChangeVisibility(bool isVisible)
        {
            VisibilityChanged?.Invoke(isVisible);
        }

        protected override void OnFilterUpdated(IFilterDTO filter)
        {
            base.OnFilterUpdated(filter);
            RaiseHighlightChanged();
        }

        /// <summary>
        /// Analytics is published before the highlight event; both run after the base class has
        /// applied the effect.
        /// </summary>
        protected override void OnEffectUpdated(uint idLayer, uint idFilter, IEffectDTO effect)
        {
            base.OnEffectUpdated(idLayer, idFilter, effect);
            PublishAnalytics(idFilter);
            RaiseHighlightChanged();
        }

        /// <summary>
        /// The layer's filters and sub-filters are grouped by FilterType. Each view model's model
        /// gets the first entry of its type that SelectFilters accepts, or else a default from the
        /// factory.
        /// </summary>
        protected override void InitFilters(IFiltersGroupDTO filtersGroup, ILayer currentLayer)
        {
            var currentImage = Container.CurrentImageDocument;
            var viewModels = GetFiltersViewModels();
            var dictionary =
                filtersGroup.GetFiltersWithSubFilters().ToLookup(x => x.FilterType);
            // The open image document's current layer takes precedence; the passed layer is used
            // only when there is no document or it has no current layer.
            var layer = currentImage?.CurrentLayer ?? currentLayer;
            foreach (var viewModel in viewModels)
            {
                var model = viewModel.GetModel();

                // A lookup returns an empty sequence for a missing key, so a type with no entries,
                // or with only local adjustments, falls through to GetDefaultDTO instead of
                // throwing.
                var filterDTO =
                    dictionary[model.FilterType]
                    .FirstOrDefault(SelectFilters)
                    ?? GetDefaultDTO(model, layer);
                // The document and data are set before the enable check, which reads the document,
                // and the view refresh comes last so it shows the final state.
                model.SetDocument(currentImage);
                model.SetDTO(filterDTO);
                model.CheckFilterEnable(currentImage);
                viewModel.UpdateFilter();
            }
        }

        /// <summary>
        /// Null entries and local adjustments are rejected, so only a filter's global settings are
        /// bound to the tab.
        /// </summary>
        protected override bool SelectFilters(IFilterDTO filterDTO)
        {
            if (filterDTO == null)
            {
                return false;
            }

            return !filterDTO.IsLocalAdjustment;
        }

        protected virtual void AddInstruments()
        {
            SetFilterIconsColor();
        }

        protected void SetFilterIconsColor()
        {
            // The color depends on group type, count and position; with 5 filters the provider is
            // called with count 5 and indexes 0 to 4.
            for (var i = 0; i < Filters.Count; i++)
            {
                var index = _filterIconsColorProvider.GetIconColor(Type, Filters.Count, i);
                Filters[i].Data.IconColor = index;
            }
        }

        protected IEnumerable<BaseFilterViewModel> GetFiltersViewModels()
        {
            // Items whose Data is not a BaseFilterViewModel are dropped, so the models and data
            // built from this sequence cover only filter items.
            return Filters
                .Select(x => x.Data)
                .OfType<BaseFilterViewModel>();
        }

        protected IEnumerable<FilterModel> GetModels()
        {
            return GetFiltersViewModels().Select(x => x.GetModel());
        }

        protected IEnumerable<IFilterDTO> GetFilterDTOs()
        {
            return GetModels().Select(x => x.GetDTO());
        }

        protected override IEnumerable<IFilterView> GenerateFilterViews(IEnumerable<IFilterDTO> filters, ILayer currentLayer = null)
        {
            return CreateFilterViews(filters, currentLayer);
        }

        private static void PublishAnalytics(uint idFilter)
        {
            // For edits to filters 7, 7 and then 9, the event is published for the first 7 and for
            // 9 only.
            if (_lastChangedFilterId != idFilter)
            {
                EventContainer.EventInstance.EventAggregator
                    .GetEvent<FilterValueChanged>().Publish();
            }
            _lastChangedFilterId = idFilter;
        }

        private IEnumerable<IInstrument> GetItemsData()
        {
            return Filters
                .Select(x => x.Data);
        }

        /// <summary>
        /// The default is built for the given layer from the filter type of the model's current
        /// data, so the model must already hold data.
        /// </summary>
        private IFilterDTO GetDefaultDTO(FilterModel filter, ILayer currentLayer)
        {
            var currentFilterData = filter.GetDTO();
            return FiltersDTOFactory.CreateFilter(currentLayer, currentFilterData.FilterType);
        }

        private static string GetTypeName(FilterGroupType type)
        {
            // HiddenConnected gets an empty name, and any value not listed falls back to
            // translating its enum name.
            switch (type)
            {
                case FilterGroupType.HiddenConnected:
                    return string.Empty;
                case FilterGroupType.Canvas:
                    return TranslatorExtension.Translate("Canvas");
                case FilterGroupType.Essentials:
                    return TranslatorExtension.Translate("Essentials");
                case FilterGroupType.Creative:
                    return TranslatorExtension.Translate("Creative");
                case FilterGroupType.Portrait:
                    return TranslatorExtension.Translate("Portrait");
                case FilterGroupType.Professional:
                    return TranslatorExtension.Translate("Professional");
                case FilterGroupType.Deprecated:
                    return TranslatorExtension.Translate("Deprecated");
                case FilterGroupType.LocalMasking:
                    return TranslatorExtension.Translate("Local Masking");
                case FilterGroupType.Tools:
                    return TranslatorExtension.Translate("Tools");
                default:
                    return TranslatorExtension.Translate(type.ToString());
            }
        }
    }
}
