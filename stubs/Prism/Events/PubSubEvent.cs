// Stand-in for Prism.Events (not served by any registry here): an event without a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread, false);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) =>
            Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) =>
            InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual void Publish() => InternalPublish();

        public virtual void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);

        public virtual bool Contains(Action subscriber) => InternalContains(subscriber);
    }
}
