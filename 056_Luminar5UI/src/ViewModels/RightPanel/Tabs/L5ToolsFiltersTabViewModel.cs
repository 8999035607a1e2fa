/*
 * Builds and runs the right panel's tools tab. It turns the injected group descriptions into
 * filter group view models, keeps a favourites group, and moves tool views between groups when a
 * tool is starred or unstarred. The constructor snapshots each group's tool order, adds the
 * default favourites once, and moves saved favourites out of their groups into a new favourites
 * description inserted second in the shared list; only after that does it create the group view
 * models. The group whose Identifier is empty is kept out of FilterGroups and built lazily; it
 * supplies the crop and layer tools. Favourite toggles arrive through each view's FavoritesChanged
 * event and are carried out by ReplaceFilterAsync, which uses the snapshot to put a returning tool
 * back beside its nearest remaining neighbour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels.Layers;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.Filters.DataModels;
using Luminar.Filters.DataModels.PanelItems;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.RightPanel.ViewModels.Tabs;
using Luminar.RightPanel.ViewModels.TabsContent;
using Luminar5.Core.Effects.EffectsGroups.DataModels;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Tabs;

internal class L5ToolsFiltersTabViewModel : ToolsTabViewModel
{
	private readonly IImageComposerStorage _imageComposerStorage;

	private readonly IFiltersDTOFactory _filtersDTOFactory;

	private readonly IFiltersFactory _filtersFactory;

	private readonly IFilterViewFactory _filterViewFactory;

	private readonly IFilterIconsColorProvider _filterIconsColorProvider;

	/// <summary>
	/// This list is the caller's own list object, and the constructor changes it: it inserts the
	/// favourites description at index 1 and removes favourite items from the other groups' Items.
	/// </summary>
	private readonly List<IExtendedGroupInfo> _buttonInfoItems;

	private readonly IDescriptionInfoProvider _descriptionInfoProvider;

	private readonly ICommonSettings _commonSettings;

	private readonly IToolsFiltersTabStateReporter _toolsFiltersTabStateReporter;

	private readonly IInstrumentCollapser _instrumentCollapser;

	private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;

	private readonly IDispatcher _dispatcher;

	private readonly ILicenseChecker _licenseChecker;

	/// <summary>
	/// Lazy cache for CropFilter; GetCropFilter also writes it.
	/// </summary>
	private InstrumentViewModel _cropFilter;

	private InstrumentViewModel _layerProperties;

	/// <summary>
	/// Built on first demand from the description with an empty Identifier. It is never added to
	/// FilterGroups, so any lookup that must see it has to go through GetAllGroups.
	/// </summary>
	private FiltersGroupViewModel _firstGroupView;

	/// <summary>
	/// Found by TypeName "Favorites" on the first favourite toggle and kept from then on.
	/// </summary>
	private FiltersGroupViewModel _favoriteGroup;

	/// <summary>
	/// Each group's tool order as it was before any favourites were moved out.
	/// </summary>
	private Dictionary<string, List<FilterType>> _originalList;

	private readonly IReadOnlySet<string> _collapsedGroups;

	public bool IsFreemium => _licenseChecker.IsFreemium;

	public bool IsTutorialPhoto => _imageComposerStorage.CurrentImageComposer?.IsImageTutorial ?? false;

	/// <summary>
	/// Comes from the group with no name. A null result is not cached, so the next access asks
	/// again.
	/// </summary>
	public InstrumentViewModel LayerProperties => _layerProperties ?? (_layerProperties = GetLayerProperties());

	/// <summary>
	/// The layer tool's view, as the group that holds it made it; the tools page shows it.
	/// </summary>
	public IFilterView LayerPropertiesView => LayerProperties == null ? null : _firstGroupView.Filters.FirstOrDefault(view => ReferenceEquals(view.Data, LayerProperties));

	public InstrumentViewModel CropFilter => _cropFilter ?? (_cropFilter = GetCropFilter());

	/// <summary>
	/// The crop tool's view while it stands in the group of no name (not a favourite); the tools
	/// page shows it above the layer tool.
	/// </summary>
	public IFilterView CropFilterView => GetOrCreateFirstGroupFilterModel().Filters.FirstOrDefault(view => view.Data.FilterType == FilterType.Crop);

	public L5ToolsFiltersTabViewModel(IHistogramManager histogramManager, IFiltersDTOFactory filtersDTOFactory, IFiltersFactory filtersFactory, IFilterViewFactory filterViewFactory, IFilterIconsColorProvider filterIconsColorProvider, IToolsFiltersTabStateReporter toolsFiltersTabStateReporter, IRightPanelStateReporter rightPanelStateReporter, IInstrumentCollapser instrumentCollapser, IImageComposerStorage composerStorage, List<IExtendedGroupInfo> buttonInfoItems, ICommonSettings commonSettings, IFiltersAvailabilityProvider filtersAvailabilityProvider, IDispatcher dispatcher, IEventAggregator eventAggregator, ILicenseChecker licenseChecker, IDescriptionInfoProvider descriptionInfoProvider, string name)
		: base(histogramManager, composerStorage, dispatcher, rightPanelStateReporter, commonSettings, toolsFiltersTabStateReporter, eventAggregator, name)
	{
		_imageComposerStorage = composerStorage;
		_filtersDTOFactory = filtersDTOFactory;
		_filtersFactory = filtersFactory;
		_filterViewFactory = filterViewFactory;
		_filterIconsColorProvider = filterIconsColorProvider;
		_buttonInfoItems = buttonInfoItems;
		_descriptionInfoProvider = descriptionInfoProvider;
		// This has to run before InitToolsPanel removes favourites from the groups' Items.
		// Otherwise a favourite would be missing from every list and could never be sent back to a
		// group.
		CreateOriginalList();
		// Assigned here because AddDefaultFavoriteTools and InitToolsPanel, which both read it,
		// run next.
		_commonSettings = commonSettings;
		AddDefaultFavoriteTools();
		_collapsedGroups = commonSettings.GetCollapsedFilterGroups();
		ExtendedGroupInfo extendedGroupInfo = new ExtendedGroupInfo("Favorites", "Group", "Favorites", "#F0F0F0", "#F0F0F0", new List<IItemInfo>(), true);
		InitToolsPanel(extendedGroupInfo);
		// Insert(1) throws unless the list already holds at least one description. The favourites
		// group becomes the second entry.
		_buttonInfoItems.Insert(1, extendedGroupInfo);
		_toolsFiltersTabStateReporter = toolsFiltersTabStateReporter;
		_instrumentCollapser = instrumentCollapser;
		_filtersAvailabilityProvider = filtersAvailabilityProvider;
		_dispatcher = dispatcher;
		_licenseChecker = licenseChecker;
		_imageComposerStorage.ComposerInit += OnComposerInit;
		_licenseChecker.UserChanged += OnUserChanged;
		// Init has to come last, because CreateFiltersGroup passes _dispatcher, _licenseChecker
		// and _filtersAvailabilityProvider, which are only assigned above.
		Init();
	}

	/// <summary>
	/// The group is made once. Its filters are reinitialised and its icons coloured only on that
	/// first call, and every later call returns the same instance.
	/// </summary>
	private FiltersGroupViewModel GetOrCreateFirstGroupFilterModel()
	{
		if (_firstGroupView == null)
		{
			_firstGroupView = CreateFiltersGroup(_buttonInfoItems.FirstOrDefault((IExtendedGroupInfo x) => string.IsNullOrEmpty(x.Identifier)));
			_firstGroupView.ReinitFiltersSafe();
			_firstGroupView.SetFilterIconsColor();
		}
		return _firstGroupView;
	}

	private InstrumentViewModel GetCropFilter()
	{
		FiltersGroupViewModel orCreateFirstGroupFilterModel = GetOrCreateFirstGroupFilterModel();
		_cropFilter = orCreateFirstGroupFilterModel?.GetCropFilter();
		return _cropFilter;
	}

	private InstrumentViewModel GetLayerProperties()
	{
		FiltersGroupViewModel orCreateFirstGroupFilterModel = GetOrCreateFirstGroupFilterModel();
		_layerProperties = orCreateFirstGroupFilterModel?.GetLayerProperties();
		return _layerProperties;
	}

	public override void SetCurrentLayer(LayerInfo layerInfo)
	{
		// Handlers are removed before the base call and added again after it. A view that survives
		// the call therefore ends up with exactly one OnFavoritesChanged subscription, not two.
		UnsubscribeFavorites();
		base.SetCurrentLayer(layerInfo);
		SubscribeFavorites();
	}

	public override async Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode)
	{
		// Groups are awaited one after another, in FilterGroups order, and the base class runs
		// only after all of them have finished.
		foreach (FiltersGroupViewModel filterGroup in base.FilterGroups)
		{
			await filterGroup.OnNavigateToModuleAsync().FreeContext();
		}
		if (currentMode == NavigationToViewEnum.ToolsAll)
		{
			// The collapse starts without being awaited, so navigation does not wait for it.
			_instrumentCollapser.CollapseLastExpandedAsync().DontAwait();
		}
		await base.OnNavigateToModuleAsync(currentMode).FreeContext();
	}

	public override void OnNavigateFrom()
	{
		base.OnNavigateFrom();
		// Collapses the last expanded tool at once, then reports that the tab changed.
		_instrumentCollapser.FastCollapseLastExpanded();
		_toolsFiltersTabStateReporter.RaiseTabChanged();
	}

	public void CollapseLastExpanded()
	{
		// The returned task is dropped; the method returns before the collapse finishes.
		_instrumentCollapser.CollapseLastExpandedAsync();
	}

	private void Init()
	{
		// Only descriptions with a non-empty Identifier become groups here, and the favourites
		// description is one of the entries looked at.
		base.FilterGroups.AddRange(from x in _buttonInfoItems
			where !string.IsNullOrEmpty(x.Identifier)
			select CreateFiltersGroup(x));
		foreach (FiltersGroupViewModel filterGroup in base.FilterGroups)
		{
			filterGroup.HighlightChanged += base.OnHighlightChanged;
		}
		_filtersAvailabilityProvider.NotSupportedFiltersUpdated += NotSupportedFiltersUpdated;
	}

	private FiltersGroupViewModel CreateFiltersGroup(IExtendedGroupInfo groupInfo)
	{
		FiltersGroupViewModel filtersGroupViewModel = new FiltersGroupViewModel(_imageComposerStorage, _filtersDTOFactory, _filtersFactory, _filterIconsColorProvider, _filtersAvailabilityProvider, groupInfo, _dispatcher, _descriptionInfoProvider, _licenseChecker);
		SetIsFilterGroupExpanded(filtersGroupViewModel);
		return filtersGroupViewModel;
	}

	internal void ExpandFirstFilter()
	{
		// Does nothing if no group has the TypeName "Essentials".
		base.FilterGroups.FirstOrDefault((FiltersGroupViewModel x) => x.TypeName == "Essentials")?.ExpandFirstFilter();
	}

	internal void ExpandFilter(FilterType filterType, AnalyticsEventsEnum? analyticsEvent)
	{
		// Finds the first view of this type in FilterGroups order. The group that holds it is
		// opened before the tool itself expands, and the expand is not awaited.
		IFilterView filterView = GetFilterView(filterType);
		FiltersGroupViewModel filtersGroupViewModel = base.FilterGroups.FirstOrDefault((FiltersGroupViewModel i) => i.Filters.Contains(filterView));
		if (filtersGroupViewModel != null)
		{
			filtersGroupViewModel.IsExpanded = true;
		}
		filterView?.Data?.ExpandAsync().DontAwaitLogError();
		// An analytics event is sent only when one was given and a view was found.
		if (analyticsEvent.HasValue && filterView != null)
		{
			filterView?.Data?.SendAnalyticsEvent(analyticsEvent.Value);
		}
	}

	internal string GetFilterName(FilterType filterType)
	{
		return GetFilter(filterType)?.NameOriginal;
	}

	internal void HookUserChange(FilterType filterType, IUserAction userAction)
	{
		GetFilter(filterType)?.GetModel().HookUserChange(userAction);
	}

	internal void UnHookUserChange(FilterType filterType, IUserAction userAction)
	{
		GetFilter(filterType)?.GetModel().UnHookUserChange(userAction);
	}

	/// <summary>
	/// Searches only FilterGroups, and stops at the first group that has the type.
	/// </summary>
	private BaseFilterViewModel GetFilter(FilterType filterType)
	{
		foreach (FiltersGroupViewModel filterGroup in base.FilterGroups)
		{
			BaseFilterViewModel baseFilterViewModel = filterGroup.GetFiltersViewModels().FirstOrDefault((BaseFilterViewModel f) => f.FilterType == filterType);
			if (baseFilterViewModel != null)
			{
				return baseFilterViewModel;
			}
		}
		return null;
	}

	private BaseInstrumentViewModel GetInstrument(FilterType filterType)
	{
		InstrumentViewModel instrumentViewModel = null;
		foreach (FiltersGroupViewModel filterGroup in base.FilterGroups)
		{
			instrumentViewModel = filterGroup.GetInstruments().FirstOrDefault((InstrumentViewModel f) => f.FilterType == filterType);
			if (instrumentViewModel != null)
			{
				return instrumentViewModel;
			}
		}
		// If no group instrument matches, Crop and LayerProperties fall back to the cached tools
		// from the group with no name; any other type gives null.
		InstrumentViewModel result;
		switch (filterType)
		{
		case FilterType.Crop:
			return CropFilter;
		case FilterType.LayerProperties:
			return LayerProperties;
		default:
			result = null;
			break;
		}
		return result;
	}

	private IFilterView GetFilterView(FilterType filterType)
	{
		foreach (FiltersGroupViewModel filterGroup in base.FilterGroups)
		{
			IFilterView filterView = filterGroup.Filters.FirstOrDefault((IFilterView filter) => filter.Data.FilterType == filterType);
			if (filterView != null)
			{
				return filterView;
			}
		}
		return null;
	}

	private void InitToolsPanel(ExtendedGroupInfo favorites)
	{
		// Example: saved favourites are [Radial, Crop], Crop sits in the first group and Radial in
		// a later one, so favoriteItems is [Crop, Radial]. If the saved order is already marked as
		// ordered, the sort below adds Radial first and then Crop.
		IReadOnlyList<string> favoriteTools = _commonSettings.GetFavoriteTools();
		if (!favoriteTools.IsNullOrEmpty())
		{
			List<IItemInfo> favoriteItems = new List<IItemInfo>();
			foreach (IExtendedGroupInfo buttonInfoItem in _buttonInfoItems)
			{
				List<FilterInfo> groupFavorites = new List<FilterInfo>();
				// Cast throws if an item is not a FilterInfo. The null check only skips null
				// entries.
				foreach (FilterInfo filterInfo in buttonInfoItem.Items.Cast<FilterInfo>())
				{
					if (filterInfo != null && favoriteTools.Contains(filterInfo.Identifier.ToString()))
					{
						groupFavorites.Add(filterInfo);
					}
				}
				// Matches are collected first and removed afterwards, because Items cannot change
				// while it is being enumerated.
				foreach (FilterInfo favorite in groupFavorites)
				{
					favoriteItems.Add(favorite);
					buttonInfoItem.Items.Remove(favorite);
				}
			}
			// This happens once. The first time, the order in which favourites were found in the
			// layout is handed to ReorderFavoriteTools, and the flag stops it from happening
			// again.
			if (!_commonSettings.IsFavoriteToolsOrdered)
			{
				_commonSettings.ReorderFavoriteTools(favoriteItems.Select((IItemInfo tool) => tool.Identifier.ToString()).ToList());
				_commonSettings.IsFavoriteToolsOrdered = true;
			}
			// Items are sorted by their index in the saved favourites list.
			foreach (IItemInfo favoriteItem in (from item in favoriteItems
				orderby _commonSettings.GetFavoriteTools().ToList().IndexOf(item.Identifier.ToString())
				select item).ToList())
			{
				favorites.Items.Add(favoriteItem);
			}
		}
		// Raised even when no favourites were saved.
		RaisePropertyChanged("FilterGroups");
	}

	private void AddDefaultFavoriteTools()
	{
		// Crop and Radial are added only on the first run. After the flag is set, removing them
		// from the favourites does not bring them back.
		if (!_commonSettings.IsDefaultFavoriteToolsAdded)
		{
			_commonSettings.AddFavoriteTool(FilterType.Crop.ToString());
			_commonSettings.AddFavoriteTool(FilterType.Radial.ToString());
			_commonSettings.IsDefaultFavoriteToolsAdded = true;
		}
	}

	private void CreateOriginalList()
	{
		_originalList = new Dictionary<string, List<FilterType>>();
		foreach (IExtendedGroupInfo buttonInfoItem in _buttonInfoItems)
		{
			List<FilterType> list = new List<FilterType>();
			foreach (IItemInfo item in buttonInfoItem.Items)
			{
				if (item != null)
				{
					list.Add(((FilterInfo)item).Identifier);
				}
			}
			// Key is Hint, the group's TypeName: a removed favourite goes home to the group whose
			// list holds it.
			_originalList.Add(buttonInfoItem.Hint, list);
		}
	}

	/// <summary>
	/// Both branches start their task without awaiting it.
	/// </summary>
	private void OnFavoritesChanged(FilterType tool, bool isRemove)
	{
		if (isRemove)
		{
			RemoveFromFavoritesAsync(tool);
		}
		else
		{
			AddToFavoritesAsync(tool);
		}
	}

	private async Task AddToFavoritesAsync(FilterType filterType)
	{
		if (_favoriteGroup == null)
		{
			_favoriteGroup = GetFavoriteGroup();
		}
		foreach (FiltersGroupViewModel filterGroup in GetAllGroups())
		{
			IFilterView filterView = filterGroup.Filters.FirstOrDefault((IFilterView x) => x.Data.FilterType == filterType);
			if (filterView != null)
			{
				// The tool goes to the top of the favourites group (index 0). Only the first group
				// holding it is used, and the group with no name is included in the search.
				await ReplaceFilterAsync(filterView, filterGroup, _favoriteGroup, 0);
				break;
			}
		}
	}

	private async Task RemoveFromFavoritesAsync(FilterType filterType)
	{
		if (_favoriteGroup == null)
		{
			_favoriteGroup = GetFavoriteGroup();
		}
		IFilterView filter = _favoriteGroup.Filters.FirstOrDefault((IFilterView x) => x.Data.FilterType == filterType);
		if (filter != null)
		{
			// The tool goes home to the group whose layout lists it (its view in the favourites
			// group names that group as its own).
			List<FilterType> homeGroupTools = _originalList.Values.FirstOrDefault(list => list.Contains(filterType));
			// The home group is the one whose TypeName maps to that very list instance. If the
			// tool is in no list, homeGroupTools is null, no group matches, and nothing moves.
			FiltersGroupViewModel filtersGroupViewModel = GetAllGroups().FirstOrDefault((FiltersGroupViewModel x) => _originalList.TryGetValue(x.TypeName, out var list) && list == homeGroupTools);
			if (filtersGroupViewModel != null)
			{
				int originalIndex = homeGroupTools.FindIndex((FilterType x) => x == filter.Data.FilterType);
				// Starts from the tool's predecessor in the original order. Example: the original
				// list is [A, B, C, D], C is being removed from favourites, and the group now
				// holds [A, D]. The search starts at B, which is absent, then finds A at 0, so C
				// is inserted at 1, giving [A, C, D].
				int newPosition = FindInsertPosition(filtersGroupViewModel, homeGroupTools, originalIndex - 1);
				await ReplaceFilterAsync(filter, _favoriteGroup, filtersGroupViewModel, newPosition + 1);
			}
		}
	}

	private async Task ReplaceFilterAsync(IFilterView oldFilterView, FiltersGroupViewModel source, FiltersGroupViewModel destination, int newPosition)
	{
		IFilterView newFilterView = _filterViewFactory.GetFilterView(oldFilterView.Data);
		// Nothing happens if the destination already shows a view of this type. DefaultIfEmpty
		// yields null for an empty group, and the filter != null check allows for that.
		if (destination.Filters.DefaultIfEmpty()?.FirstOrDefault((IFilterView filter) => filter != null && filter.Data.FilterType == newFilterView.Data.FilterType) == null)
		{
			// The new view is added first; the old one stays, frozen, for 300 ms, and is only then
			// taken out of the source. Its data then moves from the source's init list to the
			// destination's at the same position.
			oldFilterView.Freeze();
			destination.AddFilter(newFilterView, newPosition);
			await Task.Delay(300);
			source?.RemoveFilter(oldFilterView);
			destination.AddFilterDataToInitList(source?.RemoveFilterDataFromInitList(oldFilterView.Data.FilterType), newPosition);
			_filtersFactory.ReplaceFilterView(newFilterView);
			// Crop may just have moved into or out of the group with no name, which changes what
			// CropFilterView returns.
			RaisePropertyChanged(nameof(CropFilterView));
		}
	}

	/// <summary>
	/// The tab's groups and the group of no name, which the tools page shows above them.
	/// </summary>
	private IEnumerable<FiltersGroupViewModel> GetAllGroups() => base.FilterGroups.Append(GetOrCreateFirstGroupFilterModel());

	/// <summary>
	/// Walks backwards through the original list to the nearest tool that is still in the group and
	/// returns its current index. It returns -1 when there is none, so the caller inserts at 0. The
	/// recursion goes at most index + 1 levels deep.
	/// </summary>
	private int FindInsertPosition(FiltersGroupViewModel group, List<FilterType> list, int index)
	{
		if (index == -1)
		{
			return index;
		}
		IFilterView filterView = group.Filters.FirstOrDefault((IFilterView x) => x.Data.FilterType == list[index]);
		if (filterView == null)
		{
			return FindInsertPosition(group, list, index - 1);
		}
		return group.Filters.IndexOf(filterView);
	}

	private FiltersGroupViewModel GetFavoriteGroup()
	{
		return base.FilterGroups.FirstOrDefault((FiltersGroupViewModel x) => x.TypeName == "Favorites");
	}

	private void SetIsFilterGroupExpanded(BaseFiltersGroupViewModel filtersGroup)
	{
		// This can only collapse a group; a group not in the saved set keeps its default state.
		if (_collapsedGroups.Contains(filtersGroup.TypeName))
		{
			filtersGroup.IsExpanded = false;
		}
	}

	private void UnsubscribeFavorites()
	{
		// Covers every group, the group with no name included, and skips null entries.
		foreach (FiltersGroupViewModel filterGroup in GetAllGroups())
		{
			foreach (IFilterView filter in filterGroup.Filters)
			{
				if (filter != null)
				{
					filter.Data.FavoritesChanged -= OnFavoritesChanged;
				}
			}
		}
	}

	private void NotSupportedFiltersUpdated()
	{
		// Applies the layer again through SetCurrentLayer, which also rewires the favourite
		// handlers. When there is no composer or layer, the default JPG layer info is used.
		ILayerModel currentLayer = _imageComposerStorage.CurrentImageComposer?.CurrentLayer;
		if (currentLayer != null)
		{
			SetCurrentLayer(currentLayer.LayerInfo);
		}
		else
		{
			SetCurrentLayer(DefaultLayerInfo.JpgLayerInfo);
		}
	}

	private void SubscribeFavorites()
	{
		IReadOnlyList<string> favoriteTools = _commonSettings.GetFavoriteTools();
		foreach (FiltersGroupViewModel filterGroup in GetAllGroups())
		{
			foreach (IFilterView filter in filterGroup.Filters)
			{
				if (filter != null)
				{
					// A saved favourite is marked as one, but no view is ever marked false here.
					if (favoriteTools.Any((string x) => filter.Data.FilterType.ToString() == x))
					{
						filter.Data.SetIsFavorite(isFavorite: true);
					}
					filter.Data.FavoritesChanged += OnFavoritesChanged;
				}
			}
		}
	}

	private void OnUserChanged(string userName)
	{
		// Both properties depend on the user or the current image, so both are raised.
		RaisePropertyChanged("IsFreemium");
		RaisePropertyChanged("IsTutorialPhoto");
	}

	private void OnComposerInit(bool isRaw)
	{
		// The isRaw argument is not used; only the tutorial flag is refreshed.
		RaisePropertyChanged("IsTutorialPhoto");
	}
}
