// Stand-in for the PListNet property-list library: an array node.
using System.Collections.ObjectModel;

namespace PListNet.Nodes
{
    public class ArrayNode : PNode, System.Collections.Generic.IList<PNode>
    {
        private readonly Collection<PNode> _items = new Collection<PNode>();

        public PNode this[int index]
        {
            get => _items[index];
            set => _items[index] = value;
        }

        public int Count => _items.Count;

        public bool IsReadOnly => false;

        public void Add(PNode item) => _items.Add(item);

        public void Clear() => _items.Clear();

        public bool Contains(PNode item) => _items.Contains(item);

        public void CopyTo(PNode[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public System.Collections.Generic.IEnumerator<PNode> GetEnumerator() => _items.GetEnumerator();

        public int IndexOf(PNode item) => _items.IndexOf(item);

        public void Insert(int index, PNode item) => _items.Insert(index, item);

        public bool Remove(PNode item) => _items.Remove(item);

        public void RemoveAt(int index) => _items.RemoveAt(index);

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
