using System;
using System.Collections.Generic;
using System.Linq;

using Common.Infrastructure.Extensions;

namespace Luminar.UI.Helpers;

/// <summary>
/// Thread-safe dictionary containing key-value pairs and indexed keys
/// </summary>
/// <typeparam name="TKey">The type of the key</typeparam>
/// <typeparam name="TValue">The type of the value</typeparam>
public class IndexedDictionary<TKey, TValue>
{
    /// <summary>
    /// Keys live both in the dictionary and in the ordered list. Every mutation updates both under
    /// _locker so that positions and values stay in step.
    /// </summary>
    private readonly Dictionary<TKey, TValue> _dictionary = new();
    private readonly List<TKey> _orderedKeys = new();
    private readonly object _locker = new();

    /// <summary>
    /// Get count of key value pairs
    /// </summary>
    public int Count
    {
        get
        {
            lock (_locker)
            {
                return _orderedKeys.Count;
            }
        }
    }

    /// <summary>
    /// Get or set value for indexer key
    /// </summary>
    public TValue this[TKey key]
    {
        get
        {
            lock (_locker)
            {
                return _dictionary[key];
            }
        }

        // The setter replaces existing values in place. A new key set this way is appended
        // to the order, so Count, GetByIndex and GetAllKeys will see it.
        set
        {
            lock (_locker)
            {
                if (!_dictionary.ContainsKey(key))
                {
                    _orderedKeys.Add(key);
                }

                _dictionary[key] = value;
            }
        }
    }
    /// <summary>
    /// Determines whether the <see cref="IndexedDictionary{TKey,TValue}"/> contains the specified key
    /// </summary>
    /// <param name="key">The key to locate in the <see cref="IndexedDictionary{TKey,TValue}"/></param>
    /// <returns>True</returns>
    /// <returns>False</returns>
    public bool ContainsKey(TKey key)
    {
        lock (_locker)
        {
            return _dictionary.ContainsKey(key);
        }
    }

    /// <summary>
    /// Gets value by index
    /// </summary>
    public TValue GetByIndex(int index)
    {
        lock (_locker)
        {
            // The index must be in range 0..Count-1, otherwise the list throws.
            var key = _orderedKeys[index];
            return _dictionary[key];
        }
    }

    public IReadOnlyList<TValue> GetAllValues()
    {
        lock (_locker)
        {
            // Returns a snapshot copied under the lock, so callers can enumerate it while others
            // mutate the dictionary.
            return _orderedKeys.Select(k => _dictionary[k]).ToList();
        }
    }

    /// <summary>
    /// Tries to add key value pair
    /// </summary>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <returns>True if success, False if key already exists</returns>
    public bool TryAdd(TKey key, TValue value)
    {
        var result = false;

        lock (_locker)
        {
            if (!_dictionary.ContainsKey(key))
            {
                _dictionary[key] = value;
                _orderedKeys.Add(key);

                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Tries to insert key value pair
    /// </summary>
    /// <param name="index">Insert position</param>
    /// <param name="key">Key</param>
    /// <param name="value">Value</param>
    /// <returns>True if success, False if key already exists</returns>
    public bool TryInsert(int index, TKey key, TValue value)
    {
        var result = false;

        lock (_locker)
        {
            if (!_dictionary.ContainsKey(key))
            {
                // Inserting at an index shifts later keys. With keys [a,b] and index 1, the order
                // becomes [a,new,b]. The index must be 0..Count.
                _orderedKeys.Insert(index, key);
                _dictionary[key] = value;
                result = true;
            }

            return result;
        }
    }

    /// <summary>
    /// Removes value from dictionary by key
    /// </summary>
    public bool Remove(TKey key)
    {
        lock (_locker)
        {
            if (_dictionary.Remove(key))
            {
                // Removing by value is a linear scan of the ordered list, O(n).
                _orderedKeys.Remove(key);
                return true;
            }

            return false;
        }
    }

    public bool HasItems()
    {
        lock (_locker)
        {
            return _orderedKeys.HasItems();
        }
    }

    /// <summary>
    /// Removes all keys and values
    /// </summary>
    public void Clear()
    {
        lock (_locker)
        {
            _dictionary.Clear();
            _orderedKeys.Clear();
        }
    }

    /// <summary>
    /// Tries to get value by key
    /// </summary>
    public bool TryGetValue(TKey key, out TValue value)
    {
        lock (_locker)
        {
            return _dictionary.TryGetValue(key, out value);
        }
    }

    /// <summary>
    /// Gets all keys
    /// </summary>
    public IReadOnlyList<TKey> GetAllKeys()
    {
        lock (_locker)
        {
            return _orderedKeys.ToList();
        }
    }

    /// <summary>
    /// Gets key index
    /// </summary>
    public int IndexOf(TKey key)
    {
        lock (_locker)
        {
            // Linear search that returns -1 when the key is absent.
            return _orderedKeys.IndexOf(key);
        }
    }
}
