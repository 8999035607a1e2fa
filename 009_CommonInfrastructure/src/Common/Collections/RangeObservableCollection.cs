using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// An observable collection whose content can be replaced at once, with one reset notice
    /// instead of one per item.
    /// </summary>
    public class RangeObservableCollection<T> : SortedObservableCollection<T>
    {
        public RangeObservableCollection()
        {
        }

        /// <summary>
        /// A collection that keeps its items in the order of the comparer.
        /// </summary>
        public RangeObservableCollection(IComparer<T> comparer)
            : base(comparer)
        {
        }

        public RangeObservableCollection(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// Adds the items one after another, each where the collection's order puts it.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Moves the item next to the target: just before it, or just after it. Nothing moves when
        /// either is not in the collection.
        /// </summary>
        public void Reorder(T item, T target, bool insertBefore)
        {
            var oldIndex = IndexOf(item);
            var targetIndex = IndexOf(target);
            if (oldIndex < 0 || targetIndex < 0 || oldIndex == targetIndex)
            {
                return;
            }

            // Once the item is taken out, the items after it move up one place.
            var newIndex = insertBefore ? targetIndex : targetIndex + 1;
            if (oldIndex < newIndex)
            {
                newIndex--;
            }

            Move(oldIndex, newIndex);
        }

        public void Replace(IEnumerable<T> items)
        {
            Items.Clear();
            foreach (var item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
