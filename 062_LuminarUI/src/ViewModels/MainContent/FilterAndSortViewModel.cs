/*
 * Keeps the gallery header's sort and filter menus in step with the selected catalog node in both
 * directions. UpdateSettingsFromNode stores the node, sets visibility and enabled flags for its
 * type, and pushes the node's raw/JPEG, filter and sort settings into the menus. Menu change
 * events then write user choices back to the stored node and send analytics. The
 * _isApplyingNodeSettings flag is raised while node settings are pushed, so echoed change events
 * still update the node but log no analytics. Raw/JPEG display option changes arrive through an
 * event mediator subscription and are written to the current node.
 */
using System;
using System.Collections.Generic;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Filtering;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Models.Nodes.SmartFilters;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Luminar.UI.Interfaces;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.UI.Models.Sorting;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Web.Helpers;

namespace Luminar.UI.ViewModels.MainContent;

public class FilterAndSortViewModel : ObservableItem
{
	private readonly IRawJpgPairManager _rawJpgPairManager;
	/// <summary>
	/// Subscription to raw/JPEG display option changes; it is null when the mediator, the event
	/// group or the event is missing.
	/// </summary>
	private readonly IEventSubscription _rawJpgPairDisplayOptionChangedSubscription;

	private SortSettingsMenuItems _sortSettingsMenuItems;
	private IFilterMenuItemsCollection _filterSettingsMenuItems;
	private DefaultSortSettingsMenuItems _defaultSortSettingsMenuItems;
	private CatalogNodeModel _catalogNodeModel;
	/// <summary>
	/// True only while UpdateSettingsFromNode applies a node's settings; the change handlers check
	/// it so they skip analytics for changes the user did not make.
	/// </summary>
	private bool _isApplyingNodeSettings;
	private string _currentFilterTypeText;
	private string _currentSortTypeText;
	
	public SortSettingsMenuItems SortSettingsMenuItems
	{
		get => _sortSettingsMenuItems;
		set => SetProperty(ref _sortSettingsMenuItems, value);
	}

	public IFilterMenuItemsCollection FilterSettingsMenuItems
	{
		get => _filterSettingsMenuItems;
		set => SetProperty(ref _filterSettingsMenuItems, value);
	}

	public string CurrentFilterTypeText
	{
		get => _currentFilterTypeText;
		set => SetProperty(ref _currentFilterTypeText, value);
	}

	public string CurrentSortTypeText
	{
		get => _currentSortTypeText;
		set => SetProperty(ref _currentSortTypeText, value);
	}

	private bool _isSortingEnabled = true;
	public bool IsSortingEnabled
	{
		get => _isSortingEnabled;
		set => SetProperty(ref _isSortingEnabled, value);
	}

	private bool _isFilteringEnabled = true;
	public bool IsFilteringEnabled
	{
		get => _isFilteringEnabled;
		set => SetProperty(ref _isFilteringEnabled, value);
	}

	private bool _isFilteringButtonVisible = true;
	public bool IsFilteringButtonVisible
	{
		get => _isFilteringButtonVisible;
		set => SetProperty(ref _isFilteringButtonVisible, value);
	}

	/// <summary>
	/// Set for trash nodes, recent-search smart filters, smart-search recents and mobile nodes; see
	/// UpdateSettingsFromNode.
	/// </summary>
	private bool _isHideSortFilters;
	public bool IsHideSortFilters
	{
		get => _isHideSortFilters;
		set => SetProperty(ref _isHideSortFilters, value);
	}

	public FilterAndSortViewModel(
		IFilterMenuItemsCollection filterSettingsMenuItems,
		IRawJpgPairManager rawJpgPairManager,
		IEventMediatorContainer eventMediatorContainer)
	{
		// The sort menu is created before the filter menu is wired, so SortSettingsMenuItems is
		// never null after construction.
		InitSortSettings();

		FilterSettingsMenuItems = filterSettingsMenuItems ?? throw new ArgumentNullException(nameof(filterSettingsMenuItems));
		// The handler writes filter choices to whichever node is current at the time the event
		// fires.
		FilterSettingsMenuItems.FilterSettingsChanged += OnFilterSettingsChanged;

		_rawJpgPairManager = rawJpgPairManager ?? throw new ArgumentNullException(nameof(rawJpgPairManager));
		// Null-conditional chain: without a mediator, event group or event, no subscription is
		// made and raw/JPEG option changes are not tracked.
		_rawJpgPairDisplayOptionChangedSubscription = eventMediatorContainer?.GetEvents<RawJpgPairEventsGroup>()?.RawJpgPairDisplayOptionChanged?.Subscribe(OnRawJpgPairDisplayOptionChanged);
	}

	/// <summary>
	/// Init SortSettings
	/// </summary>
	private void InitSortSettings()
	{
		_defaultSortSettingsMenuItems = new DefaultSortSettingsMenuItems();
		_defaultSortSettingsMenuItems.SortSettingsChanged += OnSortSettingsChanged;
		SortSettingsMenuItems = _defaultSortSettingsMenuItems;
	}

	/// <summary>
	/// Reports about sort settings change
	/// </summary>
	/// <param name="sortSettings"></param>
	private void OnSortSettingsChanged(SortSettingsDataModel sortSettings)
	{
		// Writes the choice back to the current node first, even while node settings are being
		// applied. Analytics are sent only for user changes with non-null settings, as the sort
		// type's description plus the direction name.
		_catalogNodeModel?.SetSortSettings(sortSettings);
			
		if (!_isApplyingNodeSettings && sortSettings != null)
		{
			Analytics.Send(AnalyticsEventsEnum.Global_ImagesSorted, (sortSettings.SortType.GetDescription(), sortSettings.SortDirection.ToString()));
		}
	}
	
	/// <summary>
	/// Reports about filter settings change
	/// </summary>
	/// <param name="attributesFilter"></param>
	/// <param name="isChecked"></param>
	private void OnFilterSettingsChanged(KeyValuePair<FilterTypeEnum, string> attributesFilter, bool isChecked)
	{
		// Stores the toggled filter on the node. Only checks the user makes are reported to
		// analytics; unchecks and applied node settings are not.
		_catalogNodeModel?.SetFilterSettings(attributesFilter, isChecked);

		if (!_isApplyingNodeSettings & isChecked)
		{
			Analytics.Send(AnalyticsEventsEnum.Global_FilterSelected, attributesFilter.Key.GetDescription());
		}
	}
	
	private void OnRawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgPairDisplayOption)
	{
		_catalogNodeModel?.SetRawJpgFilterSettings(rawJpgPairDisplayOption);
	}
	
	/// <summary>
	/// Updates view model by selected node setting
	/// </summary>
	/// <param name="model">Node settings</param>
	public void UpdateSettingsFromNode(CatalogNodeModel model)
	{
		_catalogNodeModel = model;

		// For example, a trash smart filter hides sort and filters, hides the filter button and
		// disables both menus. A null model leaves IsHideSortFilters false and the other three
		// flags true.
		IsHideSortFilters =
			(model as SmartFilterNodeModel)?.IsTrash == true ||
			(model as SmartFilterNodeModel)?.SmartFilterType == DefaultSmartFiltersEnum.RecentSearch ||
			(model as RecentlySearchedNodeModel)?.IsSmartSearch == true ||
			model is LuminarMobileNodeModel;

		IsFilteringButtonVisible = 
			(model as SmartFilterNodeModel)?.IsTrash != true &&
			(model as RecentlySearchedNodeModel)?.IsSmartSearch != true &&
			model is not LuminarMobileNodeModel;
		
		IsFilteringEnabled =
			(model as SmartFilterNodeModel)?.IsTrash != true &&
			model is not LuminarMobileNodeModel;

		IsSortingEnabled =
			(model as SmartFilterNodeModel)?.IsTrash != true &&
			model is not LuminarMobileNodeModel;

		// Without a filter there are no settings to push, but the node and the flags above are
		// already updated.
		if (model?.ImagesFilter == null)
		{
			return;
		}
		
		// Raised so that change events fired while the menus take on the node's settings skip
		// analytics; the finally block clears it even if a setter throws.
		_isApplyingNodeSettings = true;

		try
		{
			// Runs first so the node's stored raw/JPEG filter matches the global display option
			// before its filter settings are read.
			UpdateNodeRawJpgFilterSettings(model);
			
			var filterSettings = model.ImagesFilter.GetFilterSettings();

			FilterSettingsMenuItems?.SetFilterSettings(filterSettings.AttributesFilter);
			
			var sortSettings = model.ImagesFilter.GetSortSettings();
			SortSettingsMenuItems?.SetSortSettings(sortSettings);
		}
		finally
		{
			_isApplyingNodeSettings = false;
		}
	}

	private void UpdateNodeRawJpgFilterSettings(CatalogNodeModel model)
	{
		// The manager's global option wins: if the node stored a different option, the node is
		// overwritten, and when the two match nothing is written.
		var rawJpgFilter = _rawJpgPairManager.RawJpgPairDisplayOption;
		if (model.ImagesFilter.GetFilterSettings().RawJpgFilter != rawJpgFilter)
		{
			model.SetRawJpgFilterSettings(rawJpgFilter);
		}
	}
}
