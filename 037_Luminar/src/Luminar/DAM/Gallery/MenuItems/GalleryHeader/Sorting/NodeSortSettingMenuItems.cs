/*
 * Builds a sort menu with one selectable group for the sort type and one for the sort direction,
 * and keeps a single settings object in step with both. Choosing an item in either group updates
 * that object and raises SortSettingsChanged with it. SetSortSettings pushes outside settings into
 * both groups and then raises the same event. The direction group is disabled while the sort type
 * is Default, and album sorting leaves out the capture-date type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Infrastructure.Common;
using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Sorting
{
    public class NodeSortSettingMenuItems : MenuItemsCollection
    {
        /// <summary>
        /// Decides which sort types are offered and how the Name item is labelled.
        /// </summary>
        private readonly SortSettingType _currentSettingType;
        /// <summary>
        /// The same instance is passed to every event raised by a menu selection, so handlers
        /// receive a shared object that changes with later selections.
        /// </summary>
        private readonly NodeSortSettingsDataModel _currentSettings;
        private readonly MenuSelectableGroup<NodeSortTypeEnum> _sortTypeItems;
        private readonly MenuSelectableGroup<ListSortDirection> _sortDirectionItems;
        public event Action<NodeSortSettingsDataModel> SortSettingsChanged;
        public NodeSortSettingMenuItems(SortSettingType sortSettingType)
        {
            _currentSettingType = sortSettingType;
            _currentSettings = new NodeSortSettingsDataModel();
            _sortTypeItems = GetSortTypeItems();
            _sortTypeItems.SelectionChanged += OnSortTypeChanged;
            _sortDirectionItems = GetSortDirectionsItems();
            _sortDirectionItems.SelectionChanged += OnSortDirectionChanged;

            Items.AddRange(_sortTypeItems);
            // Inserting at index 1 puts a separator after the first sort type, giving: first type,
            // separator, remaining types, separator, directions.
            Items.Insert(1, MenuItemsSeparator);
            Items.Add(MenuItemsSeparator);
            Items.AddRange(_sortDirectionItems);
        }
        public void SetSortSettings(NodeSortSettingsDataModel settings)
        {
            SetSortType(settings.SortType);
            SetSortDirection(settings.SortDirection);
            // Raises the event with the caller's object, not _currentSettings; the two setters
            // above have already copied its values across.
            RaiseSortSettingsChanged(settings);
        }
        private void OnSortTypeChanged(NodeSortTypeEnum selectedSortType)
        {
            SetSortType(selectedSortType);
            RaiseSortSettingsChanged(_currentSettings);
        }
        private void OnSortDirectionChanged(ListSortDirection selectedSortDirection)
        {
            SetSortDirection(selectedSortDirection);
            RaiseSortSettingsChanged(_currentSettings);
        }
        private void SetSortType(NodeSortTypeEnum sortType)
        {
            _currentSettings.SortType = sortType;
            _sortTypeItems.SelectedItem = sortType;
            // A direction has no meaning for the Default sort type, so the direction group is
            // disabled only in that case.
            _sortDirectionItems.CanExecuteGroup = _currentSettings.SortType != NodeSortTypeEnum.Default;
        }
        private void SetSortDirection(ListSortDirection sortDirection)
        {
            _currentSettings.SortDirection = sortDirection;
            _sortDirectionItems.SelectedItem = sortDirection;
        }
        /// <summary>
        /// Keeps every enum value, except that CaptureDate is dropped when the setting type is
        /// Albums.
        /// </summary>
        protected IEnumerable<NodeSortTypeEnum> GetSortTypes() => EnumHelper<NodeSortTypeEnum>.GetValues()
            .Where(type => _currentSettingType != SortSettingType.Albums || type != NodeSortTypeEnum.CaptureDate);
        private static MenuSelectableGroup<ListSortDirection> GetSortDirectionsItems() => new(
            EnumHelper<ListSortDirection>.GetValues(),
            sortDirection => sortDirection.ToString().Translate()
        );
        private MenuSelectableGroup<NodeSortTypeEnum> GetSortTypeItems()
        {
            return new MenuSelectableGroup<NodeSortTypeEnum>(
                GetSortTypes(),
                sortType => sortType == NodeSortTypeEnum.Name ? GetNameSortTypeText() : sortType.GetDescription().Translate()            
            );
        }
        private void RaiseSortSettingsChanged(NodeSortSettingsDataModel settings) => SortSettingsChanged?.Invoke(settings);
        /// <summary>
        /// The setting type's description and Name's description are joined with a space and
        /// translated as one text.
        /// </summary>
        private string GetNameSortTypeText()
        {
            var typeText = _currentSettingType.GetDescription();
            var nameText = NodeSortTypeEnum.Name.GetDescription();
            return ($"{typeText} {nameText}").Translate();
        }
    }
}
