using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// An event of an event group: what is pushed reaches every subscribed handler.
    /// </summary>
    public interface IEventMediatorEvent<T>
    {
        IEventSubscription Subscribe(Action<T> handler);

        /// <summary>
        /// Hands the value to every subscriber; false when there is none.
        /// </summary>
        bool Push(T value);
    }
}
