/*
 * A bounded list of distinct values, kept in order of their last addition, oldest first, with
 * every operation under one lock.
 */
using System.Collections.Generic;
using System.Linq;

namespace Luminar.DAM.Infrastructure.Common;

public class UniqueConcurrentList<T>
{
    public int Limit { get; }

    private readonly object _lockObj = new object();

    private LinkedList<T> _linkedList;

    public UniqueConcurrentList(int limit)
    {
        Limit = limit;
        Init();
    }

    /// <summary>
    /// Re-adding a value moves it to the end, and the oldest values are dropped once the count
    /// passes Limit. With Limit 3 and a, b, c, adding a gives b, c, a, and adding d then gives c,
    /// a, d.
    /// </summary>
    public void Add(T value)
    {
        lock (_lockObj)
        {
            if (_linkedList.Contains(value))
            {
                _linkedList.Remove(value);
            }

            _linkedList.AddLast(value);

            while (_linkedList.Count > Limit)
            {
                _linkedList.RemoveFirst();
            }
        }
    }

    public void Clear()
    {
        lock (_lockObj)
        {
            _linkedList.Clear();
        }
    }

    public List<T> ToList()
    {
        lock (_lockObj)
        {
            return _linkedList.ToList();
        }
    }

    private void Init()
    {
        _linkedList = new LinkedList<T>();
    }
}
