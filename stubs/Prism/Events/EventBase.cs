// Stand-in for Prism.Events (not served by any registry here): the subscriber list behind every event.
// A subscriber is held weakly unless it asks to be kept alive; the thread option picks where it runs:
// the publisher's thread, the UI thread (the synchronization context the aggregator was made on, else
// the publisher's thread), or the thread pool.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token.Equals(token));
            }
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.Token.Equals(token));
            }
        }

        protected SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            var subscription = new Subscription(action, threadOption, keepSubscriberReferenceAlive, filter, new SubscriptionToken(Unsubscribe));
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }

            return subscription.Token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                // This removes every matching subscription, so a handler subscribed twice goes at
                // once; Prism removes only the first match.
                _subscriptions.RemoveAll(s => s.Matches(action));
            }
        }

        protected bool InternalContains(Delegate action)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Any(s => s.Matches(action));
            }
        }

        protected void InternalPublish(params object[] arguments)
        {
            List<Subscription> live;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => !s.IsAlive);
                live = _subscriptions.ToList();
            }

            foreach (var subscription in live)
            {
                var action = subscription.GetAction();
                if (action == null || !subscription.Passes(arguments))
                {
                    continue;
                }

                switch (subscription.ThreadOption)
                {
                    // When the context is the current one, the handler runs inline here, and with
                    // no context it runs on the publisher's thread. Prism always posts to the
                    // context, and throws InvalidOperationException at subscription when there is
                    // none.
                    case ThreadOption.UIThread when SynchronizationContext != null && SynchronizationContext != SynchronizationContext.Current:
                        SynchronizationContext.Post(_ => action.DynamicInvoke(arguments), null);
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => action.DynamicInvoke(arguments));
                        break;
                    default:
                        action.DynamicInvoke(arguments);
                        break;
                }
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strongAction;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;
            private readonly Delegate _filter;

            public Subscription(Delegate action, ThreadOption threadOption, bool keepAlive, Delegate filter, SubscriptionToken token)
            {
                ThreadOption = threadOption;
                Token = token;
                _filter = filter;
                _delegateType = action.GetType();
                _method = action.Method;
                if (keepAlive || action.Target == null)
                {
                    _strongAction = action;
                }
                else
                {
                    _target = new WeakReference(action.Target);
                }
            }

            public ThreadOption ThreadOption { get; }

            public SubscriptionToken Token { get; }

            public bool IsAlive => _strongAction != null || _target.IsAlive;

            public Delegate GetAction()
            {
                if (_strongAction != null)
                {
                    return _strongAction;
                }

                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }

            public bool Matches(Delegate action)
            {
                var own = GetAction();
                return own != null && own.Method == action.Method && Equals(own.Target, action.Target);
            }

            public bool Passes(object[] arguments) => _filter == null || (bool)_filter.DynamicInvoke(arguments);
        }
    }
}
