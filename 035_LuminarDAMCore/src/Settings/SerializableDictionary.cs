using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Luminar.DAM.Core.Settings
{
    /// <summary>
    /// A dictionary the state settings file can hold: kept as a list of key and value pairs in the
    /// file, used through Original.
    /// </summary>
    public class SerializableDictionary<TKey, TValue>
    {
        [XmlIgnore]
        public Dictionary<TKey, TValue> Original { get; } = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The pairs, as the file holds them.
        /// </summary>
        public Item[] Items
        {
            get => Original.Select(pair => new Item { Key = pair.Key, Value = pair.Value }).ToArray();
            set
            {
                Original.Clear();
                foreach (var item in value ?? new Item[0])
                    Original[item.Key] = item.Value;
            }
        }

        public class Item
        {
            public TKey Key { get; set; }

            public TValue Value { get; set; }
        }
    }
}
