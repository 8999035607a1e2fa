/*
 * Keeps the list of local adjustment filter views for the current layer and adds new filters on
 * request. SetCurrentLayer reconciles the sorted Filters collection with the layer's filter DTOs:
 * it removes views whose DTO is gone and creates views for new local adjustments. To add a filter,
 * the class asks the document's filters service to create it, then waits on a
 * TaskCompletionSource. The next reconciliation completes that task when it produces exactly one
 * new view. The resulting view is expanded, navigation goes to the Lightroom module and an
 * analytics event is sent.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Common.Collections.Interfaces;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Special;
using Common.MVVM.Commands;
using Common.Web.Helpers;
using Luminar.Core.Containers;
using Luminar.DAM.Infrastructure.ViewModels.Instruments;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.RightPanel.Comparators;
using Luminar.RightPanel.Models;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Luminar.RightPanel.ViewModels.TabsContent
{
    public class LocalMaskingFiltersGroupViewModel : BaseFiltersGroupViewModel
    {
        private readonly IFiltersFactory _filtersFactory;
        private readonly IFilterIconsColorProvider _filterIconsColorProvider;
        private bool _isVisible;
        private DelegateCommandBase _addFilterCommand;
        private FilterItemModel _selectedFilterItem;
        private TaskCompletionSource<IFilterView> _addNewFilterTaskSource;

        public FilterItemModel SelectedFilterItem
        {
            get => _selectedFilterItem;
            set => SetProperty(ref _selectedFilterItem, value);
        }

        public ObservableCollection<FilterItemModel> AvailableFilters { get; private set; }
        public DelegateCommandBase AddFilterCommand => _addFilterCommand ?? (_addFilterCommand = new AsyncCommand(AddFilterCommandExecute, ErrorHandlersFactory.GetLogErrorHandler()));

        /// <summary>
        /// Kept sorted by LocalMaskingFilterComparer, so the highest PlainIndex shows first
        /// regardless of the order in which views are added.
        /// </summary>
        public override SortedObservableCollection<IFilterView> Filters { get; } = new SortedObservableCollection<IFilterView>(new LocalMaskingFilterComparer());

        public LocalMaskingFiltersGroupViewModel(LuminarContainer container,
                                                 IFiltersDTOFactory filtersDTOFactory,
                                                 IFiltersFactory filtersFactory,
                                                 IFilterIconsColorProvider filterIconsColorProvider,
                                                 List<FilterType> filterTypes,
                                                 string name) : base(container, filtersDTOFactory, filtersFactory, name)
        {
            _filtersFactory = filtersFactory;
            _filterIconsColorProvider = filterIconsColorProvider;
            InitAvailableFilters(filterTypes);
        }

        public override void SetCurrentLayer(ILayer currentLayer)
        {
            // A null layer leaves the current views and highlight unchanged.
            if (currentLayer != null)
            {
                InitFilters(currentLayer.FiltersGroup, currentLayer);
                RaiseHighlightChanged();
            }
        }

        protected override void InitFilters(IFiltersGroupDTO filtersGroup, ILayer currentLayer)
        {
            var newFilters = filtersGroup.Filters;
            // The views to remove are materialised into a list first, so Filters is not modified
            // while the query is still enumerating it.
            var filtersToRemove = Filters.Where(x => !newFilters.Contains(GetDTO(x))).ToList();
            Filters.RemoveRange(filtersToRemove);
            
            var newFiltersViews = GenerateFilterViews(newFilters, currentLayer).ToList();
            Filters.AddRange(newFiltersViews);
            CheckFiltersEnable();
            // Completes a pending add only when this update produced exactly one new view. Zero or
            // several new views leave the wait open.
            SetAddFilterTaskResult(newFiltersViews);
            base.SetFilterIconsColor();
        }

        protected override bool SelectFilters(IFilterDTO filterDTO)
        {
            return IsLocalAdjustment(filterDTO);
        }

        protected override string GetIconColor(int index)
        {
            // Every local masking filter icon gets the same default colour, whatever its index.
            return _filterIconsColorProvider.DefaultColor;
        }

        protected override List<IFilterView> CreateViews()
        {
            // No views are created up front; every view comes from InitFilters once a layer is
            // set.
            return new List<IFilterView>();
        }

        protected override void ChangeVisibility(bool isVisible)
        {
            // _isVisible starts false, so an initial ChangeVisibility(false) is ignored and the
            // base method is called only on real changes.
            if (_isVisible != isVisible)
            {
                base.ChangeVisibility(isVisible);
                _isVisible = isVisible;
            }
        }

        private IEnumerable<IFilterView> GenerateFilterViews(IExtendedReadOnlyCollection<IFilterDTO> newFilters, ILayer currentLayer)
        {
            // Only local adjustment DTOs that are not already represented in Filters get views, so
            // repeated updates for the same layer never create a view twice.
            var newFilterDTOs = newFilters.Where(this.SelectFilters).Except(GetFilterDTOs()).ToList();
            return _filtersFactory.GetOrCreateViews(FiltersGroupModel, newFilterDTOs, Container.CurrentImageDocument, currentLayer);
        }

        private async Task AddFilterCommandExecute()
        {
            if (SelectedFilterItem != null)
            {
                // The name is read before the awaits so the analytics event reports the chosen
                // item, even though SelectedFilterItem may change meanwhile and is cleared
                // afterwards.
                var filterName = SelectedFilterItem.Name;
                await ExpandFilterAsync(await AddFilterAsync().KeepContext()).FreeContext();
                NavigationManager.Instance.NavigateToModuleAsync(NavigationToViewEnum.Lightroom).DontAwaitLogError();
                Analytics.Send(AnalyticsEventsEnum.AddFilter, filterName);
                SelectedFilterItem = null;
            }
        }

        private async Task<IFilterView> AddFilterAsync()
        {
            // The completion source is created before the AddFilter call, so a reconciliation that
            // happens during that call can already complete it.
            InitAddFilterTask();
            var document = Container.CurrentImageDocument;
            var newFilterDTO = document?.FiltersService?.AddFilter(document, SelectedFilterItem.FilterType, SelectedFilterItem.Name, isActive: true, deactivateOthersGroup: true);
            // Resumes when SetAddFilterTaskResult supplies a single new view, or with null if
            // another add starts first.
            var addedFilter = await _addNewFilterTaskSource.Task.FreeContext();
            // Returns the view only when its DTO is the one the service just created. Otherwise it
            // returns null, and ExpandFilterAsync then does nothing.
            return GetDTO(addedFilter) == newFilterDTO ? addedFilter : null;
        }

        private void InitAvailableFilters(IEnumerable<FilterType> filters)
        {
            var filterModels = filters.Select(CreateFilterItemModel).ToList();
            AvailableFilters = new ObservableCollection<FilterItemModel>(filterModels);
        }

        private void CheckFiltersEnable()
        {
            var document = Container.CurrentImageDocument;
            GetModels().ToList().ForEach(x => x.CheckFilterEnable(document));
        }

        private FilterItemModel CreateFilterItemModel(FilterType filterType)
        {
            return new FilterItemModel(filterType, FiltersDTOFactory.GetFilterName(filterType));
        }

        private void SetAddFilterTaskResult(List<IFilterView> filters)
        {
            if (filters.TryGetSingle(out var filter))
            {
                _addNewFilterTaskSource?.TrySetResult(filter);
            }
        }

        private static async Task ExpandFilterAsync(IFilterView filter)
        {
            if (filter != null)
            {
                await ((ICollapsible) filter.Data).ExpandAsync().FreeContext();
            }
        }

        private void InitAddFilterTask()
        {
            // Any earlier request that is still pending is completed with null, so its awaiting
            // command does not hang once the field is replaced.
            _addNewFilterTaskSource?.TrySetResult(null);
            _addNewFilterTaskSource = new TaskCompletionSource<IFilterView>();
        }

        private static bool IsLocalAdjustment(IFilterDTO filterDTO)
        {
            if (filterDTO == null)
                return false;
            return filterDTO.IsLocalAdjustment;
        }
        
        /// <summary>
        /// Translated once, when the type is first used, rather than on every access.
        /// </summary>
        public static string ToolTipText { get; } = Common.Localizer.Helpers.TranslatorExtension.Translate("Only up to 10 filters can be added at same time.");
    }
}
