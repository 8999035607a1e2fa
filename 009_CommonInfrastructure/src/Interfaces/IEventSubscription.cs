using System;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// One handler's subscription to a mediator event; disposing it unsubscribes.
    /// </summary>
    public interface IEventSubscription : IDisposable
    {
    }
}
