using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// An observable collection that keeps its items in the order of its comparer: each item
    /// added goes in before the first item that sorts after it.
    /// </summary>
    public class SortedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly IComparer<T> _comparer;

        /// <summary>
        /// With no comparer, each item goes where it is inserted.
        /// </summary>
        protected SortedObservableCollection()
        {
        }

        public SortedObservableCollection(IComparer<T> comparer)
        {
            _comparer = comparer ?? Comparer<T>.Default;
        }

        public SortedObservableCollection(IEnumerable<T> items, IComparer<T> comparer)
            : this(comparer)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            if (_comparer == null)
            {
                base.InsertItem(index, item);
                return;
            }

            var position = 0;
            while (position < Count && _comparer.Compare(this[position], item) <= 0)
            {
                position++;
            }

            base.InsertItem(position, item);
        }
    }
}
