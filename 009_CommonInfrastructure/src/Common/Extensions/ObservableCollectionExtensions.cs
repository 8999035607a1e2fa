using System.Collections.Generic;

namespace System.Collections.ObjectModel
{
    /// <summary>
    /// Adds many items to a collection at once, in their order.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
