/*
 * Builds the gallery header's sort menu from three parts in order: the sort types a subclass
 * supplies, a separator, then every sort direction. A selection in either group updates one shared
 * SortSettingsDataModel and the CurrentSortTypeText label, then raises SortSettingsChanged.
 * Picking a sort type also sends an analytics event. SetSortSettings applies settings from outside
 * the menu through the same setters but sends no analytics.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using System.ComponentModel;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;
using Common.Web.Helpers;
using JetBrains.Annotations;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Sorting
{
    public abstract class SortSettingsMenuItems : MenuItemsCollection
    {
        private string _currentSortTypeText;

        /// <summary>
        /// One instance is mutated and passed to every notification raised from a menu selection,
        /// so a listener that keeps the reference sees later changes too.
        /// </summary>
        private readonly SortSettingsDataModel _currentSettings;
        
        private readonly MenuSelectableGroup<SortTypeEnum> _sortTypeItems;
        private readonly MenuSelectableGroup<ListSortDirection> _sortDirectionItems;

        public event Action<SortSettingsDataModel> SortSettingsChanged;

        public string CurrentSortTypeText
        {
            get => _currentSortTypeText;
            set
            {
                // Equal text skips the notification, so choosing the same sort type again does not
                // raise PropertyChanged.
                if (_currentSortTypeText == value)
                    return;
                _currentSortTypeText = value;
                RaisePropertyChanged();
            }
        }

        protected SortSettingsMenuItems()
        {
            // Created before the groups are built because their SelectionChanged handlers write
            // into it.
            _currentSettings = new SortSettingsDataModel();

            // GetSortTypes is abstract and is called here from the base constructor, before any
            // derived constructor body has run, so an override must not rely on fields that
            // constructor sets.
            _sortTypeItems = GetSortTypeItems();
            _sortTypeItems.SelectionChanged += OnSortTypeChanged;
            
            _sortDirectionItems = GetSortDirectionsItems();
            _sortDirectionItems.SelectionChanged += OnSortDirectionChanged;

            Items.AddRange(_sortTypeItems);
            Items.Add(MenuItemsSeparator);
            Items.AddRange(_sortDirectionItems);
        }

        public void SetSortSettings(SortSettingsDataModel settings)
        {
            // Listeners receive the caller's settings object, not the internal model the two calls
            // above have just updated.
            SetSortType(settings.SortType);
            SetSortDirection(settings.SortDirection);
            RaiseSortSettingsChanged(settings);
        }

        private void OnSortTypeChanged(SortTypeEnum selectedSortType)
        {
            SetSortType(selectedSortType);
            RaiseSortSettingsChanged(_currentSettings);
            // Only sort type changes made in the menu reach analytics; direction changes and
            // SetSortSettings send nothing.
            Analytics.SendAsync(AnalyticsEventsEnum.SortChanged, selectedSortType.GetDescription());
        }

        private void OnSortDirectionChanged(ListSortDirection selectedSortDirection)
        {
            SetSortDirection(selectedSortDirection);
            RaiseSortSettingsChanged(_currentSettings);
        }

        private void SetSortType(SortTypeEnum sortType)
        {
            // The label is the translated word By, a space, then the translated description; a
            // null translation leaves only By and the trailing space.
            CurrentSortTypeText = "By".Translate() + " " + (sortType.GetDescription().Translate() ?? "");

            _currentSettings.SortType = sortType;
            // Setting the group's selection keeps the checked entry in step when the change comes
            // from SetSortSettings rather than a click.
            _sortTypeItems.SelectedItem = sortType;
        }

        private void SetSortDirection(ListSortDirection sortDirection)
        {
            _currentSettings.SortDirection = sortDirection;
            _sortDirectionItems.SelectedItem = sortDirection;
        }

        [NotNull]
        protected abstract IEnumerable<SortTypeEnum> GetSortTypes();

        [NotNull]
        private MenuSelectableGroup<SortTypeEnum> GetSortTypeItems()
        {
            return new MenuSelectableGroup<SortTypeEnum>(GetSortTypes(), 
                                                         sortType => sortType.GetDescription().Translate());
        }

        [NotNull]
        private MenuSelectableGroup<ListSortDirection> GetSortDirectionsItems()
        {
            // Offers the ListSortDirection values, each labelled by its member name run through
            // Translate, for example Ascending.
            return new MenuSelectableGroup<ListSortDirection>(EnumHelper<ListSortDirection>.GetValues(),
                                                              sortDirection => sortDirection.ToString().Translate());
        }

        private void RaiseSortSettingsChanged(SortSettingsDataModel settings)
        {
            
            SortSettingsChanged?.Invoke(settings);
            
        }

    }
}
