using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Collections;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.MVVM;
using Common.Web.Licensing;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Base;
using Common.Infrastructure.Common.Extensions;

namespace Luminar.Filters.ViewModels
{
    /// <summary>
    /// One group of tools in the tools panel: its filter views, made once by the derived group from
    /// its layout and shown without the filters this machine does not support, and the group's
    /// name, colours and paid mark handed to each of them.
    /// </summary>
    public abstract class BaseFiltersGroupViewModel : ObservableItem
    {
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;
        private bool _isExpanded = true;
        private bool _isCreated;

        public virtual SortedObservableCollection<IFilterView> Filters { get; } = new RangeObservableCollection<IFilterView>();

        public string TypeName { get; }

        public bool IsReordable { get; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        protected IImageComposerStorage ImageComposerStorage { get; }
        protected IFiltersDTOFactory FiltersDTOFactory { get; }
        protected IFiltersFactory FiltersFactory { get; }
        protected IDispatcher Dispatcher { get; }
        protected ILicenseChecker LicenseChecker { get; }
        protected IDescriptionInfoProvider DescriptionInfoProvider { get; }

        protected BaseFiltersGroupViewModel(IImageComposerStorage imageComposerStorage, IFiltersDTOFactory filtersDTOFactory,
            IFiltersFactory filtersFactory, IFiltersAvailabilityProvider filtersAvailabilityProvider, IDispatcher dispatcher,
            ILicenseChecker licenseChecker, IDescriptionInfoProvider descriptionInfoProvider, string typeName, bool isReordable)
        {
            ImageComposerStorage = imageComposerStorage;
            FiltersDTOFactory = filtersDTOFactory;
            FiltersFactory = filtersFactory;
            _filtersAvailabilityProvider = filtersAvailabilityProvider;
            Dispatcher = dispatcher;
            LicenseChecker = licenseChecker;
            DescriptionInfoProvider = descriptionInfoProvider;
            TypeName = typeName;
            IsReordable = isReordable;
        }

        /// <summary>
        /// The views are made on the first layer; each layer then gives every tool the group's marks.
        /// </summary>
        public virtual void SetCurrentLayer(LayerInfo layerInfo)
        {
            ReinitFiltersSafe();
            SetFilterIconsColor();
            HighlightChanged?.Invoke();
        }

        /// <summary>
        /// Raised after a layer has given the tools their marks, so the tab recounts its changed tools.
        /// </summary>
        public event Action HighlightChanged;

        /// <summary>
        /// Makes the group's views once, without the filters this machine does not support; later
        /// calls keep the views there are.
        /// </summary>
        public void ReinitFiltersSafe()
        {
            if (!_isCreated)
            {
                _isCreated = true;
                IReadOnlyList<FilterType> notSupported = _filtersAvailabilityProvider?.NotSupportedFilters;
                foreach (IFilterView view in CreateViews().Where(v => notSupported == null || !notSupported.Contains(v.Data.FilterType)))
                {
                    Filters.Add(view);
                }
            }
        }

        /// <summary>
        /// Gives every tool the group's name, paid mark and its icon colour by its place.
        /// </summary>
        public void SetFilterIconsColor()
        {
            bool isPaidTool = CheckIsPaidTool();
            for (int i = 0; i < Filters.Count; i++)
            {
                Filters[i].Data.GroupIdentifier = TypeName;
                Filters[i].Data.IsPaidTool = isPaidTool;
                Filters[i].Data.IconColor = GetIconColor(i);
            }
        }

        public IEnumerable<BaseFilterViewModel> GetFiltersViewModels() => Filters.Select(f => f?.Data).OfType<BaseFilterViewModel>();

        public IEnumerable<InstrumentViewModel> GetInstruments() => Filters.Select(f => f?.Data).OfType<InstrumentViewModel>();

        public InstrumentViewModel GetCropFilter() => GetInstruments().FirstOrDefault(i => i.FilterType == FilterType.Crop);

        public InstrumentViewModel GetLayerProperties() => GetInstruments().FirstOrDefault(i => i.FilterType == FilterType.LayerProperties);

        public void ExpandFirstFilter()
        {
            IsExpanded = true;
            Filters.FirstOrDefault()?.Data?.ExpandAsync().DontAwait();
        }

        /// <summary>
        /// Puts the view at the position, or at the end when the position is past it.
        /// </summary>
        public void AddFilter(IFilterView filterView, int position)
        {
            Filters.Insert(Math.Clamp(position, 0, Filters.Count), filterView);
            SetFilterIconsColor();
        }

        public void RemoveFilter(IFilterView filterView)
        {
            Filters.Remove(filterView);
            SetFilterIconsColor();
        }

        /// <summary>
        /// Takes the tool out of the layout the group's views are made from, and gives it back.
        /// </summary>
        public IItemInfo RemoveFilterDataFromInitList(FilterType filterType) => RemoveGroupItem(filterType);

        public void AddFilterDataToInitList(IItemInfo item, int index) => AddGroupItem(item, index);

        protected abstract IItemInfo RemoveGroupItem(FilterType filterType, bool isNeedRemove = true);

        protected abstract void AddGroupItem(IItemInfo item, int index);

        protected abstract List<IFilterView> CreateViews();

        protected abstract string GetIconColor(int index);

        protected abstract bool CheckIsPaidTool();
    }
}
