/*
 * Base menu for choosing a sort type and a sort direction; a subclass supplies the type list
 * through GetSortTypes. Both choices are held in one SortSettingsDataModel. Each change updates
 * the matching selection group and raises SortSettingsChanged, and user picks also send an
 * analytics event. CurrentSortTypeText holds a translated "By" caption for the chosen type and
 * raises a property change only when the text differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Common.Infrastructure.Common.Extensions;
using Common.Web.Helpers;

using Common.Infrastructure.Logics.Special;

using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;

using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.UI.Models.Sorting;

public abstract class SortSettingsMenuItems : MenuItemsCollection
{
    private string _currentSortTypeText;

    public string CaptionText { get; }
    public string CurrentSortTypeText
        {
            get => _currentSortTypeText;
            set
            {
                if (_currentSortTypeText != value)
                {
                    _currentSortTypeText = value;
                    RaisePropertyChanged(nameof(CurrentSortTypeText));
                }
            }
        }

    private readonly SortSettingsDataModel _currentSettings;

    private readonly MenuSelectableGroup<SortTypeEnum> _sortTypeItems;
    private readonly MenuSelectableGroup<ListSortDirection> _sortDirectionItems;

    protected abstract IEnumerable<SortTypeEnum> GetSortTypes();

    public event Action<SortSettingsDataModel> SortSettingsChanged;

    public void SetSortSettings(SortSettingsDataModel settings)
    {
        SetSortType(settings.SortType);
        SetSortDirection(settings.SortDirection);

        // Passes the caller's model on rather than _currentSettings, and sends no analytics,
        // unlike the user-driven handlers.
        RaiseSortSettingsChanged(settings);
    }

    protected SortSettingsMenuItems()
    {
        _currentSettings = new SortSettingsDataModel();

        // GetSortTypes is called from this base constructor before the subclass constructor body
        // runs, so an override must not rely on fields that body sets.
        _sortTypeItems = GetSortTypeItems();
        _sortTypeItems.SelectionChanged += OnSortTypeChanged;

        _sortDirectionItems = GetSortDirectionsItems();
        _sortDirectionItems.SelectionChanged += OnSortDirectionChanged;

        Items.AddRange(_sortTypeItems);
        Items.Add(MenuItemsSeparator);
        Items.AddRange(_sortDirectionItems);
    }

    private void OnSortTypeChanged(SortTypeEnum selectedSortType)
    {
        SetSortType(selectedSortType);
        RaiseSortSettingsChanged(_currentSettings);
        Analytics.Send(AnalyticsEventsEnum.BrowserChangeSortType, selectedSortType.GetDescription());
    }

    private void OnSortDirectionChanged(ListSortDirection selectedSortDirection)
    {
        SetSortDirection(selectedSortDirection);
        RaiseSortSettingsChanged(_currentSettings);
        // Direction changes are sent under the same BrowserChangeSortType event as type changes,
        // with the enum name as the value, for example Ascending.
        Analytics.Send(AnalyticsEventsEnum.BrowserChangeSortType, selectedSortDirection.ToString());
    }

    private void SetSortType(SortTypeEnum sortType)
    {
        // If Translate returns null for the type description, the ?? leaves just the translated
        // "By" followed by a space.
        CurrentSortTypeText = "By".Translate() + " " + (sortType.GetDescription().Translate() ?? "");
        _currentSettings.SortType = sortType;
        _sortTypeItems.SelectedItem = sortType;
    }

    private void SetSortDirection(ListSortDirection sortDirection)
    {
        _currentSettings.SortDirection = sortDirection;
        _sortDirectionItems.SelectedItem = sortDirection;
    }

    private MenuSelectableGroup<SortTypeEnum> GetSortTypeItems()
    {
        return new MenuSelectableGroup<SortTypeEnum>(GetSortTypes(),
            sortType => sortType.GetDescription().Translate());
    }

    private static MenuSelectableGroup<ListSortDirection> GetSortDirectionsItems()
    {
        return new MenuSelectableGroup<ListSortDirection>(
            Common.Infrastructure.Common.EnumHelper<ListSortDirection>.GetValues(),
            sortDirection => sortDirection.ToString().Translate());
    }

    private void RaiseSortSettingsChanged(SortSettingsDataModel settings)
    {
        SortSettingsChanged?.Invoke(settings);
    }
}
