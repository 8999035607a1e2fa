/*
 * Guards the handler list with a lock, and Push calls a snapshot of it outside the lock. A handler
 * may therefore subscribe or unsubscribe during a push without deadlock or a list-changed error,
 * and such a change applies from the next push.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.Interfaces;

namespace Common.Infrastructure.Mediators
{
    /// <summary>
    /// An event of an event group: what is pushed reaches every handler subscribed at that time.
    /// </summary>
    public class EventMediatorEvent<T> : IEventMediatorEvent<T>
    {
        private readonly List<Action<T>> _handlers = new List<Action<T>>();

        public IEventSubscription Subscribe(Action<T> handler)
        {
            lock (_handlers)
                _handlers.Add(handler);
            // A handler added twice runs twice per push. List.Remove drops the first match, so
            // each disposal removes one copy.
            return new Subscription(() => { lock (_handlers) _handlers.Remove(handler); });
        }

        public bool Push(T value)
        {
            Action<T>[] handlers;
            lock (_handlers)
                handlers = _handlers.ToArray();
            foreach (var handler in handlers)
                handler(value);
            // True when at least one handler ran. An exception from a handler stops the loop and
            // leaves this method.
            return handlers.Length > 0;
        }

        private class Subscription : IEventSubscription
        {
            private Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose()
            {
                _unsubscribe?.Invoke();
                _unsubscribe = null;
            }
        }
    }
}
