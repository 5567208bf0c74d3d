// Stand-in for Prism.Core (not served here): event aggregator with weakly held subscribers, synchronous publishing and UI-thread delivery.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = _syncContext };
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Only this token is returned: the events here offer no Unsubscribe(SubscriptionToken), no
    /// Contains(token) and no filtered Subscribe, all of which Prism's PubSubEvent has.
    /// </summary>
    public class SubscriptionToken
    {
        internal SubscriptionToken() { }
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SynchronizationContext SynchronizationContext { get; set; }

        internal sealed class Subscription
        {
            private readonly Delegate _strong;
            private readonly WeakReference _target;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, ThreadOption option, bool keepAlive)
            {
                Option = option;
                Token = new SubscriptionToken();
                _delegateType = action.GetType();
                if (keepAlive || action.Target == null)
                    _strong = action;
                else
                {
                    _target = new WeakReference(action.Target);
                    _method = action.GetMethodInfo();
                }
            }

            public ThreadOption Option { get; }
            public SubscriptionToken Token { get; }

            public Delegate GetAction()
            {
                if (_strong != null) return _strong;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_delegateType, target);
            }

            public bool Matches(Delegate action)
            {
                if (_strong != null) return _strong.Equals(action);
                return ReferenceEquals(_target.Target, action.Target) && _method == action.GetMethodInfo();
            }
        }

        internal SubscriptionToken SubscribeInternal(Delegate action, ThreadOption option, bool keepAlive)
        {
            if (action == null) throw new ArgumentNullException(nameof(action));
            var subscription = new Subscription(action, option, keepAlive);
            lock (_subscriptions) _subscriptions.Add(subscription);
            return subscription.Token;
        }

        internal void UnsubscribeInternal(Delegate action)
        {
            lock (_subscriptions)
            {
                var found = _subscriptions.FirstOrDefault(s => s.Matches(action));
                if (found != null) _subscriptions.Remove(found);
            }
        }

        internal void PublishInternal(Action<Delegate> invoke)
        {
            List<(Delegate action, ThreadOption option)> live = new List<(Delegate, ThreadOption)>();
            lock (_subscriptions)
            {
                for (int i = _subscriptions.Count - 1; i >= 0; i--)
                {
                    var action = _subscriptions[i].GetAction();
                    if (action == null) _subscriptions.RemoveAt(i);
                    else live.Insert(0, (action, _subscriptions[i].Option));
                }
            }
            foreach (var (action, option) in live)
            {
                switch (option)
                {
                    case ThreadOption.UIThread:
                        // With no captured context, UIThread delivery here goes through
                        // Device.BeginInvokeOnMainThread; Prism instead throws
                        // InvalidOperationException at Subscribe when the aggregator was not built
                        // on the UI thread.
                        if (SynchronizationContext != null)
                        {
                            // A publish already running on the captured context calls the
                            // subscriber at once here, while Prism always posts UIThread
                            // deliveries to the context.
                            if (SynchronizationContext == SynchronizationContext.Current) invoke(action);
                            else SynchronizationContext.Post(_ => invoke(action), null);
                        }
                        else
                            Device.BeginInvokeOnMainThread(() => invoke(action));
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
            => SubscribeInternal(action, threadOption, keepSubscriberReferenceAlive);

        public void Unsubscribe(Action subscriber) => UnsubscribeInternal(subscriber);

        public void Publish() => PublishInternal(d => ((Action)d)());
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool keepSubscriberReferenceAlive = false)
            => SubscribeInternal(action, threadOption, keepSubscriberReferenceAlive);

        public void Unsubscribe(Action<TPayload> subscriber) => UnsubscribeInternal(subscriber);

        public void Publish(TPayload payload) => PublishInternal(d => ((Action<TPayload>)d)(payload));
    }
}
