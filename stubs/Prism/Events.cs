// Stand-in for Prism (not served here): only the members this suite calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>
    /// Holds one event object per event type. UIThread subscribers run on the synchronization context, or else the WPF
    /// dispatcher, of the thread that creates the aggregator (inline when it has neither).
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext;

        public EventAggregator()
        {
            var dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            uiContext = SynchronizationContext.Current
                ?? (dispatcher != null ? new DispatcherSynchronizationContext(dispatcher) : null);
        }

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out var ev))
                {
                    ev = new TEvent { UiContext = uiContext };
                    events.Add(typeof(TEvent), ev);
                }
                return (TEvent)ev;
            }
        }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> subscriptions = new List<Subscription>();

        internal SynchronizationContext UiContext { get; set; }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Token == token);
            }
        }

        protected SubscriptionToken Add(Delegate action, ThreadOption option, bool keepAlive)
        {
            var subscription = new Subscription(action, option, keepAlive);
            lock (subscriptions)
            {
                subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        protected void Remove(Delegate action)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Matches(action));
            }
        }

        /// <summary>Calls every live subscriber on the thread it asked for.</summary>
        protected void Fire(Action<Delegate> call)
        {
            Subscription[] current;
            lock (subscriptions)
            {
                current = subscriptions.ToArray();
            }
            foreach (var subscription in current)
            {
                var handler = subscription.GetDelegate();
                if (handler == null)
                {
                    lock (subscriptions)
                    {
                        subscriptions.Remove(subscription);
                    }
                    continue;
                }
                if (subscription.Option == ThreadOption.UIThread && UiContext != null)
                {
                    UiContext.Post(_ => call(handler), null);
                }
                else if (subscription.Option == ThreadOption.BackgroundThread)
                {
                    Task.Run(() => call(handler));
                }
                else
                {
                    call(handler);
                }
            }
        }

        /// <summary>A subscriber, held strongly or (by default) weakly so that it does not keep its owner alive.</summary>
        private class Subscription
        {
            private readonly Delegate strong;
            private readonly WeakReference weak;
            private readonly MethodInfo method;
            private readonly Type delegateType;

            public Subscription(Delegate action, ThreadOption option, bool keepAlive)
            {
                Option = option;
                if (keepAlive || action.Target == null)
                {
                    strong = action;
                }
                else
                {
                    weak = new WeakReference(action.Target);
                    method = action.Method;
                    delegateType = action.GetType();
                }
            }

            public SubscriptionToken Token { get; } = new SubscriptionToken();

            public ThreadOption Option { get; }

            public Delegate GetDelegate()
            {
                if (strong != null)
                {
                    return strong;
                }
                object target = weak.Target;
                return target == null ? null : Delegate.CreateDelegate(delegateType, target, method);
            }

            public bool Matches(Delegate action)
            {
                return strong != null ? strong.Equals(action) : weak.Target == action.Target && method == action.Method;
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action)
        {
            return Add(action, ThreadOption.PublisherThread, false);
        }

        public void Unsubscribe(Action subscriber)
        {
            Remove(subscriber);
        }

        public void Publish()
        {
            Fire(handler => ((Action)handler)());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread,
            bool keepSubscriberReferenceAlive = false)
        {
            return Add(action, threadOption, keepSubscriberReferenceAlive);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            Remove(subscriber);
        }

        public void Publish(TPayload payload)
        {
            Fire(handler => ((Action<TPayload>)handler)(payload));
        }
    }
}
