// Stand-in for Prism.Events (not served by any registry here): an event that carries a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) =>
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
            Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        /// <summary>
        /// In this stub, a null action fails with NullReferenceException inside the subscription,
        /// where Prism throws ArgumentNullException.
        /// </summary>
        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter) =>
            InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);

        public virtual void Publish(TPayload payload) => InternalPublish(payload);

        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);

        public virtual bool Contains(Action<TPayload> subscriber) => InternalContains(subscriber);
    }
}
