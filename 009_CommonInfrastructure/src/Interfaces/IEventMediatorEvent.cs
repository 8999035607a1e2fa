using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// An event of an event group: what is pushed reaches every subscribed handler.
    /// </summary>
    public interface IEventMediatorEvent<T>
    {
        IEventSubscription Subscribe(Action<T> handler);

        void Push(T value);
    }
}
