// Stand-in for the PListNet property-list library: a dictionary node that keeps its keys in the order they were added.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PListNet.Nodes
{
    public class DictionaryNode : PNode, IDictionary<string, PNode>
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, PNode> _values = new Dictionary<string, PNode>();

        public PNode this[string key]
        {
            get => _values[key];
            set
            {
                if (!_values.ContainsKey(key))
                {
                    _keys.Add(key);
                }
                _values[key] = value;
            }
        }

        public ICollection<string> Keys => _keys.ToList();

        public ICollection<PNode> Values => _keys.Select(key => _values[key]).ToList();

        public int Count => _keys.Count;

        public bool IsReadOnly => false;

        public void Add(string key, PNode value)
        {
            _values.Add(key, value);
            _keys.Add(key);
        }

        public void Add(KeyValuePair<string, PNode> item)
        {
            Add(item.Key, item.Value);
        }

        public bool ContainsKey(string key)
        {
            return _values.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return _values.Remove(key) && _keys.Remove(key);
        }

        public bool Remove(KeyValuePair<string, PNode> item)
        {
            return Contains(item) && Remove(item.Key);
        }

        public bool TryGetValue(string key, out PNode value)
        {
            return _values.TryGetValue(key, out value);
        }

        public void Clear()
        {
            _keys.Clear();
            _values.Clear();
        }

        public bool Contains(KeyValuePair<string, PNode> item)
        {
            return _values.TryGetValue(item.Key, out var value) && Equals(value, item.Value);
        }

        public void CopyTo(KeyValuePair<string, PNode>[] array, int arrayIndex)
        {
            foreach (var pair in this)
            {
                array[arrayIndex++] = pair;
            }
        }

        public IEnumerator<KeyValuePair<string, PNode>> GetEnumerator()
        {
            return _keys.Select(key => new KeyValuePair<string, PNode>(key, _values[key])).ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
