/*
 * Holds one group of filter options together with a parallel list of menu items, and keeps each
 * item's check mark equal to its option's IsSelected. AddOption wires each option's change
 * callback back into OnOptionChanged, so changes made from the menu, from the silent methods or
 * directly on an option all pass through that one method. A shared _suppressing flag lets the
 * silent methods change options without invoking the caller's callbacks, while the count and badge
 * properties are still raised. A separator and a reset item are appended to the menu only while at
 * least one option is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.MVVM;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Prism.Commands;
using Common.Localizer.Helpers;

namespace Luminar.GuidedTutorial.ViewModels
{
    public class FilterGroupViewModel : ObservableItem
    {
        public string DisplayName { get; }
        public ObservableCollection<FilterOptionViewModel> Options { get; } = new();

        //Menu items whose check state is kept in sync with the options' IsSelected.
        public ObservableCollection<ICommonMenuItem> MenuItems { get; } = new();

        public bool HasActiveFilters => Options.Any(o => o.IsSelected);

        public int ActiveFilterCount => Options.Count(o => o.IsSelected);

        /// <summary>
        /// The badge width steps with the digit count: 7 active filters give 18, 42 give 24 and 150
        /// give 30.
        /// </summary>
        public double ActiveFilterCountBadgeWidth =>
            ActiveFilterCount < 10 ? 18 : ActiveFilterCount < 100 ? 24 : 30;

        public DelegateCommand SyncMenuCommand { get; }

        /// <summary>
        /// Invoked after any option change made outside a silent update, and once after a reset
        /// chosen from the menu.
        /// </summary>
        private readonly Action _onChanged;
        //Invoked when an option becomes selected outside of silent updates.
        private readonly Action<FilterOptionViewModel>? _onOptionSelected;
        private readonly ICommonMenuItem _resetMenuItem;
        private readonly ICommonMenuItem _resetSeparator;
        /// <summary>
        /// True while SelectSilently or ResetSilently is assigning IsSelected, so that
        /// OnOptionChanged skips the caller's callbacks.
        /// </summary>
        private bool _suppressing;

        public FilterGroupViewModel(string displayName, Action onChanged, Action<FilterOptionViewModel>? onOptionSelected = null)
        {
            DisplayName = displayName;
            _onChanged = onChanged;
            _onOptionSelected = onOptionSelected;

            // Recomputes the check marks and the reset item on demand, because OnOptionChanged
            // alone never adds or removes the reset item.
            SyncMenuCommand = new DelegateCommand(SyncMenuItems);

            _resetSeparator = new MenuSeparator();
            _resetMenuItem = new SelectableMenuItem("Reset Filters".Translate(), _ => Reset());
        }

        public void AddOption(string label, object value)
        {
            FilterOptionViewModel? option = null;
            // The lambda reads option only when it runs, which is after the assignment; the
            // option's constructor does not call it.
            option = new FilterOptionViewModel(label, value, () => OnOptionChanged(option!));
            Options.Add(option);

            // The option is passed to the menu item so that ToggleOption and SyncOptionMenuItems
            // can reach it through ItemData.
            MenuItems.Add(new SelectableMenuItem(option, label, ToggleOption));
        }

        public void ClearOptions()
        {
            // Clearing the menu also drops the reset separator and reset item if they were shown;
            // SyncResetMenuItem adds them back once an option is selected again.
            Options.Clear();
            MenuItems.Clear();
        }

        public void ResetSilently() => ResetSilently(syncResetMenuItem: true);

        public void SelectSilently(Func<FilterOptionViewModel, bool> predicate)
        {
            // Each newly selected option still calls OnOptionChanged, but with the flag set it
            // skips _onOptionSelected and _onChanged; options that are already selected raise
            // nothing. The finally clears the flag even if the predicate throws.
            _suppressing = true;
            try
            {
                foreach (var option in Options)
                {
                    if (predicate(option))
                        option.IsSelected = true;
                }
            }
            finally
            {
                _suppressing = false;
            }

            // Unlike OnOptionChanged, the silent path also refreshes the reset item, then raises
            // the counts once for the whole batch.
            SyncOptionMenuItems();
            SyncResetMenuItem();
            RaisePropertyChanged(nameof(HasActiveFilters));
            RaisePropertyChanged(nameof(ActiveFilterCount));
            RaisePropertyChanged(nameof(ActiveFilterCountBadgeWidth));
        }

        private void ResetSilently(bool syncResetMenuItem)
        {
            _suppressing = true;
            foreach (var option in Options)
                option.IsSelected = false;
            _suppressing = false;

            SyncOptionMenuItems();
            if (syncResetMenuItem)
                SyncResetMenuItem();
            RaisePropertyChanged(nameof(HasActiveFilters));
            RaisePropertyChanged(nameof(ActiveFilterCount));
            RaisePropertyChanged(nameof(ActiveFilterCountBadgeWidth));
        }

        private void Reset()
        {
            // The reset item and separator stay in MenuItems here until the next SyncMenuItems or
            // silent call removes them. Unlike a silent reset, the owner is told once through
            // _onChanged.
            ResetSilently(syncResetMenuItem: false);
            _onChanged?.Invoke();
        }

        private void OnOptionChanged(FilterOptionViewModel option)
        {
            //Keep the menu check state in sync with the option.
            SyncOptionMenuItems();

            //Always publish active state changes, even under suppression.
            RaisePropertyChanged(nameof(HasActiveFilters));
            RaisePropertyChanged(nameof(ActiveFilterCount));
            RaisePropertyChanged(nameof(ActiveFilterCountBadgeWidth));

            // Only changes made outside silent updates reach the caller: _onOptionSelected fires
            // just for a newly selected option, while _onChanged fires for both selection and
            // deselection.
            if (!_suppressing)
            {
                if (option.IsSelected)
                    _onOptionSelected?.Invoke(option);

                _onChanged?.Invoke();
            }
        }

        private void ToggleOption(ICommonMenuItem menuItem)
        {
            // Flipping IsSelected triggers OnOptionChanged through the option's callback, and that
            // call updates this item's check mark.
            if (menuItem.ItemData is FilterOptionViewModel option)
                option.IsSelected = !option.IsSelected;
        }

        private void SyncMenuItems()
        {
            SyncOptionMenuItems();
            SyncResetMenuItem();
        }

        private void SyncOptionMenuItems()
        {
            foreach (var menuItem in MenuItems)
            {
                if (menuItem.ItemData is FilterOptionViewModel option)
                    menuItem.IsChecked = option.IsSelected;
            }
        }

        private void SyncResetMenuItem()
        {
            // Example: selecting the first option while no reset item is shown appends the
            // separator and then the reset item at the end of the list; clearing the last
            // selection removes both.
            var hasResetItem = MenuItems.Contains(_resetMenuItem);

            //The separator and the reset item are added and removed together.
            if (HasActiveFilters && !hasResetItem)
            {
                MenuItems.Add(_resetSeparator);
                MenuItems.Add(_resetMenuItem);
            }
            else if (!HasActiveFilters && hasResetItem)
            {
                MenuItems.Remove(_resetMenuItem);
                MenuItems.Remove(_resetSeparator);
            }
        }
    }
}
