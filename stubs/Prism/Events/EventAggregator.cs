// Stand-in for Prism 8's Prism.Events (IEventAggregator, PubSubEvent, SubscriptionToken); Prism is
// not served by the package registry. Events are delivered on the publisher's thread.
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Holds one event object per event type, created on first use.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    _events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Keeps the subscribers; a subscriber stays until its token is disposed.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<(SubscriptionToken Token, Delegate Action)> _subscriptions = new();

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken(Unsubscribe);
            lock (_subscriptions)
            {
                _subscriptions.Add((token, action));
            }
            return token;
        }

        /// <summary>
        /// Subscribers added or removed while publishing take effect from the next publish.
        /// </summary>
        protected IEnumerable<T> Subscribers<T>() where T : Delegate
        {
            lock (_subscriptions)
            {
                return _subscriptions.Select(s => (T)s.Action).ToArray();
            }
        }

        private void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Token == token);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => InternalSubscribe(action);

        public void Publish()
        {
            foreach (var action in Subscribers<Action>())
            {
                action();
            }
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => InternalSubscribe(action);

        public void Publish(TPayload payload)
        {
            foreach (var action in Subscribers<Action<TPayload>>())
            {
                action(payload);
            }
        }
    }

    /// <summary>
    /// Disposing the token ends the subscription.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action<SubscriptionToken> _unsubscribe;

        public SubscriptionToken(Action<SubscriptionToken> unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe?.Invoke(this);
            _unsubscribe = null;
        }
    }
}
