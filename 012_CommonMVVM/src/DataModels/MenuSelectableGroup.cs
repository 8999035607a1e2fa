using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.MenuItems;
using Prism.Commands;

namespace Common.MVVM.DataModels
{
    /// <summary>
    /// Menu entries for a set of values of which one is chosen: choosing an entry checks it alone
    /// and raises SelectionChanged; setting SelectedItem only moves the check mark.
    /// </summary>
    public class MenuSelectableGroup<T> : IEnumerable<ICommonMenuItem>
    {
        private readonly List<ICommonMenuItem> _items;
        private readonly List<DelegateCommand> _commands = new List<DelegateCommand>();
        private T _selectedItem;
        private bool _canExecuteGroup = true;

        public event Action<T> SelectionChanged;

        public MenuSelectableGroup(IEnumerable<T> values, Func<T, string> getName)
        {
            _items = values.Select(value => (ICommonMenuItem)new MenuSelectableItem(value, getName(value), CreateCommand(value)))
                           .ToList();
        }

        /// <summary>
        /// Whether the entries can be chosen; the entries are disabled while it is false.
        /// </summary>
        public bool CanExecuteGroup
        {
            get => _canExecuteGroup;
            set
            {
                _canExecuteGroup = value;
                _commands.ForEach(command => command.RaiseCanExecuteChanged());
            }
        }

        private DelegateCommand CreateCommand(T value)
        {
            var command = new DelegateCommand(() => OnSelected(value), () => CanExecuteGroup);
            _commands.Add(command);
            return command;
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                _items.ForEach(item => item.UpdateIsChecked(value));
            }
        }

        private void OnSelected(T value)
        {
            SelectedItem = value;
            SelectionChanged?.Invoke(value);
        }

        public IEnumerator<ICommonMenuItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
