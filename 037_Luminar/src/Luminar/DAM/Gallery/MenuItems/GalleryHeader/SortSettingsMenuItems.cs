/*
 * Builds a sort menu with one checkable entry per SortTypeEnum value, a separator, then one entry
 * per ListSortDirection value, all sharing a single command. When an entry is picked, the command
 * copies the stored current type and direction, replaces the half that the entry carries, and
 * passes the result to CheckSettings. CheckSettings updates the check marks and the header text,
 * stores the settings and raises SortSettingsChanged. Until CheckSettings is first called, the
 * stored type and direction are the default values of their enums.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Luminar.DAM.Infrastructure.DataModels;
using Luminar.DAM.Infrastructure.DataProviders.SortsProviders;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader
{
	public class SortSettingsMenuItems : MenuItemsCollection
	{
		public event Action<SortSettingsDataModel> SortSettingsChanged;

		private string _currentSortTypeText;

		private SortTypeEnum _currentSortType;
		private ListSortDirection _currentSortDirection;

		private readonly List<ICommonMenuItem> _sortTypeItems;
		private readonly List<ICommonMenuItem> _sortDirectionsMenuItems;
		private readonly DelegateCommand<ICommonMenuItem> _setSortTypeCommand;

		public string CurrentSortTypeText
		{
			get => _currentSortTypeText;
			set
			{
				if (_currentSortTypeText != value)
				{
					_currentSortTypeText = value;
					RaisePropertyChanged(() => CurrentSortTypeText);
				}
			}
		}
		
		public SortSettingsMenuItems()
		{
			// The command has to exist before the item lists are built, because each item receives
			// _setSortTypeCommand at construction; building the lists first would hand every item
			// a null command.
			_setSortTypeCommand = new DelegateCommand<ICommonMenuItem>(SetSortSettingsExecute);
			_sortTypeItems = GetSortTypeItems();
			_sortDirectionsMenuItems = GetSortDirectionsItems();
			// Items end up as all sort types, the shared separator, then both directions.
			Items.AddRange(_sortTypeItems);
			Items.Add(MenuItemsCollection.MenuItemsSeparator);
			Items.AddRange(_sortDirectionsMenuItems);
		}

		private List<ICommonMenuItem> GetSortTypeItems()
		{
			var values = Enum.GetValues(typeof(SortTypeEnum));
			var sortItems = new List<ICommonMenuItem>(values.Length);
			foreach (var value in values.Cast<SortTypeEnum>())
			{
				var descr = value.GetDescription();
				// The label is the enum value's description text, translated for display.
				var description = descr.Translate();
				var sortItem = new MenuSelectableItem(value, description, _setSortTypeCommand);
				sortItems.Add(sortItem);
			}
			return sortItems;
		}

		private List<ICommonMenuItem> GetSortDirectionsItems()
		{
			var values = Enum.GetValues(typeof(ListSortDirection));
			var sortItems = new List<ICommonMenuItem>(values.Length);
			foreach (var value in values)
			{
				// Direction labels are the enum names, Ascending and Descending, run through
				// translation.
				var description = value.ToString().Translate();
				var sortItem = new MenuSelectableItem(value, description, _setSortTypeCommand);
				sortItems.Add(sortItem);
			}
			return sortItems;
		}

		private void SetSortSettingsExecute(ICommonMenuItem menuItem)
		{
			// Starting from the stored pair means a click changes only one half: picking a
			// direction keeps the current sort type.
			var sortSettings = new SortSettingsDataModel
			{
				SortType = _currentSortType,
				SortDirection = _currentSortDirection
			};

			// Matching on the runtime type of ItemData routes the shared command; an item carrying
			// any other data does nothing.
			switch (menuItem.ItemData)
			{
				case SortTypeEnum sortType:
					sortSettings.SortType = sortType;
					CheckSettings(sortSettings);
					break;
				case ListSortDirection sortDirection:
					sortSettings.SortDirection = sortDirection;
					CheckSettings(sortSettings);
					break;
			}
		}

		public void CheckSettings(SortSettingsDataModel settings)
		{
			foreach (var menuItem in _sortDirectionsMenuItems.OfType<MenuSelectableItem>())
			{
				// Exactly one direction item ends up checked when the settings' direction matches
				// one of them; the cast relies on this list holding only ListSortDirection data.
				menuItem.IsChecked = (ListSortDirection)menuItem.ItemData == settings.SortDirection;
			}

			foreach (var menuItem in _sortTypeItems.OfType<MenuSelectableItem>())
			{
				menuItem.IsChecked = (SortTypeEnum)menuItem.ItemData == settings.SortType;
			}

			// For example, "By" and a type's description are each translated and joined with a
			// space.
			CurrentSortTypeText = "By".Translate() + " " + settings.SortType.GetDescription().Translate();

			SetCurrentSortSettings(settings);
		}

		private void SetCurrentSortSettings(SortSettingsDataModel settings)
		{
			_currentSortType = settings.SortType;
			_currentSortDirection = settings.SortDirection;

			// Raised on every call, including when the picked value equals the current one.
			SortSettingsChanged?.Invoke(settings);
		}
	}
}
