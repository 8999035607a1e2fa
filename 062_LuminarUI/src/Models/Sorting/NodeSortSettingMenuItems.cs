/*
 * Builds a menu of node sort types followed by sort directions, keeps both choices in one
 * NodeSortSettingsDataModel, and raises SortSettingsChanged whenever either changes. User picks
 * arrive through each group's SelectionChanged and report the shared settings object.
 * SetSortSettings applies an external model and reports that model instead. Choosing Manual
 * disables the direction group. For smart-album settings DateAdded is left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Common.Infrastructure.Common.Extensions;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;

using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.UI.Models.Sorting
{
	public class NodeSortSettingMenuItems : MenuItemsCollection
	{
		public event Action<NodeSortSettingsDataModel> SortSettingsChanged;

		private readonly SortSettingType _currentSettingType;
		private readonly NodeSortSettingsDataModel _currentSettings;

		private readonly MenuSelectableGroup<NodeSortTypeEnum> _sortTypeItems;
		private readonly MenuSelectableGroup<ListSortDirection> _sortDirectionItems;

		public NodeSortSettingMenuItems(SortSettingType sortSettingType)
		{
			_currentSettingType = sortSettingType;
			_currentSettings = new NodeSortSettingsDataModel();

			_sortTypeItems = GetSortTypeItems();
			_sortTypeItems.SelectionChanged += OnSortTypeChanged;

			_sortDirectionItems = GetSortDirectionsItems();
			_sortDirectionItems.SelectionChanged += OnSortDirectionChanged;

			Items.AddRange(_sortTypeItems);
			// When Items starts empty, index 1 falls right after the first sort type, so that type
			// is set apart from the remaining types by a separator.
			Items.Insert(1, MenuItemsSeparator);
			Items.Add(MenuItemsSeparator);
			Items.AddRange(_sortDirectionItems);
		}

		public void SetSortSettings(NodeSortSettingsDataModel settings)
		{
			SetSortType(settings.SortType);
			SetSortDirection(settings.SortDirection);

			// The caller's model is passed on rather than _currentSettings, so listeners receive
			// the instance that was supplied. _currentSettings still copies its two values.
			RaiseSortSettingsChanged(settings);
		}

		private void OnSortTypeChanged(NodeSortTypeEnum selectedSortType)
		{
			SetSortType(selectedSortType);
			// Listeners receive the shared _currentSettings instance, which later selections
			// change in place, so a handler that keeps it will see future changes.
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
			// Direction items can run only when the type is not Manual. Switching to Manual
			// disables them but keeps the stored direction.
			_sortDirectionItems.CanExecuteGroup = _currentSettings.SortType != NodeSortTypeEnum.Manual;
		}

		private void SetSortDirection(ListSortDirection sortDirection)
		{
			_currentSettings.SortDirection = sortDirection;
			_sortDirectionItems.SelectedItem = sortDirection;
		}

		protected IEnumerable<NodeSortTypeEnum> GetSortTypes()
		{
			return Common.Infrastructure.Common.EnumHelper<NodeSortTypeEnum>.GetValues().Where(type =>
			{
				// DateAdded is excluded only for smart-album settings; every other setting type
				// gets all NodeSortTypeEnum values.
				return _currentSettingType != SortSettingType.SmartAlbumSortSettings
				       || type != NodeSortTypeEnum.DateAdded;
			});
		}

		private MenuSelectableGroup<NodeSortTypeEnum> GetSortTypeItems()
		{
			return new MenuSelectableGroup<NodeSortTypeEnum>(GetSortTypes(), sortType =>
			{
				return sortType == NodeSortTypeEnum.Name
					? GetNameSortTypeText()
					: sortType.GetDescription().Translate();
			});
		}

		private static MenuSelectableGroup<ListSortDirection> GetSortDirectionsItems()
		{
			return new MenuSelectableGroup<ListSortDirection>(
				Common.Infrastructure.Common.EnumHelper<ListSortDirection>.GetValues(),
				sortDirection => sortDirection.ToString().Translate());
		}

		private void RaiseSortSettingsChanged(NodeSortSettingsDataModel settings)
		{
			SortSettingsChanged?.Invoke(settings);
		}

		private string GetNameSortTypeText()
		{
			var nameText = _currentSettingType.GetDescription();
			var additionalText = NodeSortTypeEnum.Name.GetDescription();

			// The setting-type description and the Name description are joined with a space and
			// translated as one string, not word by word.
			return $"{nameText} {additionalText}".Translate();
		}
	}
}
