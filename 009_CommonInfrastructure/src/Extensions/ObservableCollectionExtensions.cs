using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// AddRange for the bindable collections, where every file that fills one already imports
    /// them.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, in order, so a bound view sees each of them added.
        /// </summary>
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
