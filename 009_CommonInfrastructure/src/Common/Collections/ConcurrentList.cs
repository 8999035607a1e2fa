using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Common.Infrastructure.Common.Collections
{
    /// <summary>
    /// A list that several threads can add to and read at once; reading goes over a copy taken
    /// at that moment.
    /// </summary>
    public class ConcurrentList<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public void Add(T item)
        {
            lock (_items)
                _items.Add(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            lock (_items)
                return _items.ToArray().AsEnumerable().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
