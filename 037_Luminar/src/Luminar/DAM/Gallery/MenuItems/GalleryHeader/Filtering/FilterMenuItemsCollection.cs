/*
 * Keeps a filter menu's check marks and header texts in step with a set of FilterTypeEnum filters,
 * and reports filters that change. The constructor builds the items and a separate all-photos item
 * from FilterMenuItemsCreator, all bound to one command. A click runs SetFilterSettingsExecute: it
 * records every filter item's check state, lets the subclass's SetFilterSettings change the
 * selection, then raises FilterSettingsChanged for each item whose state flipped. From outside,
 * CheckFilter applies a flags value, SetFilterSettings applies a dictionary and ResetFilters
 * clears everything; these three paths end in SetHeaderStatus, which rebuilds the header from the
 * checked items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.MenuItems;
using Common.Localizer.Helpers;
using Common.MVVM.DataModels;
using Common.MVVM.DataModels.Abstract;
using Common.Web.Helpers;
using JetBrains.Annotations;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Commands;
using Unity;

namespace Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering
{
    /// <summary>
    /// Filter menu whose header text and check marks reflect a FilterTypeEnum flags value;
    /// subclasses decide in SetFilterSettings how a click changes the selection.
    /// </summary>
    public abstract class FilterMenuItemsCollection: MenuItemsCollection, 
                                                    IFilterMenuItemsCollection
    {
        /// <summary>
        /// Kept after construction so header texts can look up captions by filter type.
        /// </summary>
        private readonly FilterMenuItemsCreator _itemsCreator;

        private string _currentFilterTypeText;
        private string _showingText;

        /// <summary>
        /// The dictionary overload of SetFilterSettings checks this item exactly when no other
        /// filter item is checked.
        /// </summary>
        protected readonly FilterMenuItem AllPhotosMenuItem;

        public event Action<KeyValuePair<FilterTypeEnum, string>, bool> FilterSettingsChanged;
        
        /// <summary>
        /// Header state depends on this item; its check state decides between the "All photos" text
        /// and the filtered texts.
        /// </summary>
        public bool IsAllPhotosItemSelected => AllPhotosMenuItem.IsChecked;

        /// <summary>
        /// Bound header texts; both setters raise change notification only when the text really
        /// changes.
        /// </summary>
        public string ShowingText
        {
            get => _showingText;
            set
            {
                if (_showingText == value)
                {
                    return;
                }

                _showingText = value;
                RaisePropertyChanged();
            }
        }

        public string CurrentFilterTypeText
        {
            get => _currentFilterTypeText;
            set
            {
                if (_currentFilterTypeText == value)
                    return;
                _currentFilterTypeText = value;
                RaisePropertyChanged();
            }
        }
        
        [InjectionConstructor]
        protected FilterMenuItemsCollection(FilterMenuItemsCreator itemsCreator)
        {
            _itemsCreator = itemsCreator;

            // One command instance is shared by the all-photos item and every created item, so
            // every click reaches SetFilterSettingsExecute.
            var command = new DelegateCommand<ICommonMenuItem>(SetFilterSettingsExecute);
            AllPhotosMenuItem = itemsCreator.GetAllPhotosMenuItem(command);
            Items.AddRange(itemsCreator.GetItems(command));
        }

        /// <summary>
        /// Checks items by flag containment, then rebuilds the header from whatever ends up
        /// checked.
        /// </summary>
        public void CheckFilter(FilterTypeEnum attributesFilter)
        {
            CheckFilterTypeItem(attributesFilter);
            SetHeaderStatus(GetSelectedItems());
        }
        
        protected void CheckFilterTypeItem(FilterTypeEnum filterType)
        {
            // Each item is checked when its flag is contained in the value; an item whose
            // FilterType is zero is always checked by HasFlag.
            Items.OfType<FilterMenuItem>()
                 .ToList()
                 .ForEachNullSafe(x => UpdateIsChecked(filterType,x));
        }

        private void UpdateIsChecked(FilterTypeEnum filterType, FilterMenuItem menuItem)
        {
            menuItem.IsChecked = filterType.HasFlag(menuItem.FilterType);
        }

        /// <summary>
        /// One selected item shows its caption, two are joined with a comma, three or more show
        /// "Filtered".
        /// </summary>
        protected void SetHeaderStatus([NotNull]List<ICommonMenuItem> selectedItems)
        {
            // All photos wins: when that item is checked, the count of selected items is not
            // looked at, and a null translation becomes an empty text.
            if (IsAllPhotosItemSelected)
            {
                CurrentFilterTypeText = FilterTypeEnum.AllPhotos.GetDescription().Translate()??"";
            }
            else if (selectedItems.Count == 1)
            {
                CurrentFilterTypeText = GetSelectedFilters(selectedItems).First();
            }
            else if (selectedItems.Count == 2)
            {
                // Example: with selected items A then B, GetSelectedFilters reverses them, so the
                // text reads "caption of B, caption of A".
                CurrentFilterTypeText = string.Join(", ", GetSelectedFilters(selectedItems));
            }
            else
            {
                // Zero selected items with all photos unchecked also land here and show
                // "Filtered".
                CurrentFilterTypeText = "Filtered".Translate();
            }

            var showingText = IsAllPhotosItemSelected ? "Showing:".Translate() : "Showing Only:".Translate();
            ShowingText = showingText;
            
            // Raised by hand because IsAllPhotosItemSelected is computed from the item and has no
            // setter.
            RaisePropertyChanged(nameof(IsAllPhotosItemSelected));
        }

        private IEnumerable<string> GetSelectedFilters(List<ICommonMenuItem> selectedItems)
        {
            // Items that are not FilterMenuItem are dropped, captions come from the creator, and
            // the order is the reverse of the selection list.
            return selectedItems.OfType<FilterMenuItem>()
                                .Select(x => _itemsCreator.GetCaption(x.FilterType))
                                .Reverse();
        }

        /// <summary>
        /// A menu item whose ItemData is not a FilterTypeEnum does nothing, not even analytics.
        /// </summary>
        private void SetFilterSettingsExecute(ICommonMenuItem menuItem)
        {
            // The subclass updates selection before listeners are told the new filter.
            if (menuItem.ItemData is FilterTypeEnum filterType)
            {
                // The snapshot is taken before the subclass changes anything, so
                // RaiseChangedFilters can compare old and new states.
                var wasChecked = GetFilterItems().ToDictionary(x => x, x => x.IsChecked);
                SetFilterSettings(menuItem);
                RaiseChangedFilters(wasChecked);
                // Sent with the clicked filter's description even when no check state changed.
                Analytics.SendAsync(AnalyticsEventsEnum.FilterChanged, filterType.GetDescription());
            }
        }

        public void SetFilterSettings(IDictionary<FilterTypeEnum, string> attributesFilter)
        {
            var isFiltered = false;
            // The all-photos item is skipped here and set afterwards from the result for the
            // others.
            foreach (var item in GetFilterItems().Where(x => x != AllPhotosMenuItem))
            {
                // Keys are matched against FilterType and the string values are ignored; a null
                // dictionary makes the test false for every item, so all filters are unchecked.
                item.IsChecked = attributesFilter?.ContainsKey(item.FilterType) == true;
                isFiltered |= item.IsChecked;
            }

            // Example: keys {Flagged} check that item, so isFiltered is true and all photos is
            // unchecked; an empty or null dictionary leaves all photos checked.
            AllPhotosMenuItem.IsChecked = !isFiltered;
            SetHeaderStatus(GetSelectedItems());
        }

        public void ResetFilters()
        {
            var wasChecked = GetFilterItems().ToDictionary(x => x, x => x.IsChecked);
            // The cast selects the dictionary overload; a bare null would be ambiguous with the
            // abstract overload taking ICommonMenuItem.
            SetFilterSettings((IDictionary<FilterTypeEnum, string>)null);
            // Unlike a click, a reset sends no analytics event.
            RaiseChangedFilters(wasChecked);
        }

        public bool IsFilterBy(FilterTypeEnum filterKind)
        {
            // True when any checked filter, mapped through GetFilterKind, belongs to the given
            // kind; e.g. a checked Stars4 item makes IsFilterBy(Rating) true.
            return GetFilterItems().Any(x => x != AllPhotosMenuItem && x.IsChecked && GetFilterKind(x.FilterType) == filterKind);
        }

        public bool IsFilterBySubType(FilterTypeEnum filterKind, FilterTypeEnum subType)
        {
            // subType must itself map to filterKind, and an item with exactly that FilterType must
            // be checked; e.g. (Flag, Rejected) needs a checked Rejected item.
            return GetFilterKind(subType) == filterKind
                   && GetFilterItems().Any(x => x != AllPhotosMenuItem && x.IsChecked && x.FilterType == subType);
        }

        private static FilterTypeEnum GetFilterKind(FilterTypeEnum filterType)
        {
            // Groups rating, flag, edit and raw/jpg values under one kind each; any other value is
            // its own kind, so for an ungrouped value only items of that exact type match.
            return filterType switch
            {
                FilterTypeEnum.FiveStarsFilter or FilterTypeEnum.FourStarsFilter or FilterTypeEnum.ThreeStarsFilter
                    or FilterTypeEnum.TwoStarsFilter or FilterTypeEnum.OneStarFilter or FilterTypeEnum.ZeroStarsFilter
                    or FilterTypeEnum.Stars5 or FilterTypeEnum.Stars4 or FilterTypeEnum.Stars3 or FilterTypeEnum.Stars2
                    or FilterTypeEnum.Stars1 or FilterTypeEnum.Unrated => FilterTypeEnum.Rating,
                FilterTypeEnum.FlaggedFilter or FilterTypeEnum.RejectedFilter or FilterTypeEnum.UnflaggedFilter
                    or FilterTypeEnum.Flagged or FilterTypeEnum.Rejected or FilterTypeEnum.Unmarked => FilterTypeEnum.Flag,
                FilterTypeEnum.HasEditorChanges or FilterTypeEnum.HasNoEditorChanges
                    or FilterTypeEnum.Edited or FilterTypeEnum.Unedited => FilterTypeEnum.Edit,
                FilterTypeEnum.RawJpgTypeRaw or FilterTypeEnum.RawJpgTypeJpeg => FilterTypeEnum.RawJpgPair,
                _ => filterType
            };
        }

        /// <summary>
        /// Each filter item whose check changed is reported; "all photos" is no filter of its own.
        /// </summary>
        private void RaiseChangedFilters(Dictionary<FilterMenuItem, bool> wasChecked)
        {
            foreach (var (item, isChecked) in wasChecked)
            {
                if (item != AllPhotosMenuItem && item.IsChecked != isChecked)
                {
                    // The string in the payload is always null, so listeners learn only the filter
                    // type and whether it is now checked.
                    FilterSettingsChanged?.Invoke(new KeyValuePair<FilterTypeEnum, string>(item.FilterType, null), item.IsChecked);
                }
            }
        }

        private List<FilterMenuItem> GetFilterItems()
        {
            // Takes top-level items plus one level of children; deeper descendants are not
            // included, and Distinct removes items listed twice.
            return Items.Union(Items.Where(x => x.Children.HasItems()).SelectMany(x => x.Children))
                        .OfType<FilterMenuItem>().Distinct().ToList();
        }

        [NotNull]
        protected List<ICommonMenuItem> GetSelectedItems()
        { 
            // Checked child items are merged with top-level items; Union drops duplicates.
            var childSelectedItems = this.Where(x=>x.Children.HasItems()).SelectMany(x=>x.Children);

            return childSelectedItems.Union(Items).Where(x => x.IsChecked).ToList();
        }


        /// <summary>
        /// Runs between the snapshot and RaiseChangedFilters, so check changes it makes on filter
        /// items are reported to listeners.
        /// </summary>
        protected abstract void SetFilterSettings(ICommonMenuItem menuItem);
    }
}
