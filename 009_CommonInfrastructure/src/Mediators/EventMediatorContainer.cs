/*
 * Maps a group type to one group object in a concurrent dictionary, so registration and lookup may
 * run on different threads. Registering a type again replaces its earlier group.
 */
using System;
using System.Collections.Concurrent;
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Mediators
{
    /// <summary>
    /// Holds the program's event groups, one per group type.
    /// </summary>
    public class EventMediatorContainer : IEventMediatorContainer
    {
        private readonly ConcurrentDictionary<Type, object> _groups = new ConcurrentDictionary<Type, object>();

        public void RegisterEventGroup(Type groupType, object group)
        {
            _groups[groupType] = group;
        }

        public T GetEvents<T>() where T : class
        {
            // Returns null both when T was never registered and when the stored object is not a T.
            return _groups.TryGetValue(typeof(T), out var group) ? group as T : null;
        }
    }
}
