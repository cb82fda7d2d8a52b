// Replaces the TinyMessenger third-party piece (Quicker.Utilities._3rd; no registry serves it): a
// message hub with the members the main app calls: Subscribe, Unsubscribe, Publish, the message
// base class and the subscription token.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quicker.Utilities._3rd
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }

    public abstract class TinyMessageBase : ITinyMessage
    {
        private readonly WeakReference _sender;

        public object Sender => _sender?.Target;

        protected TinyMessageBase(object sender)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            _sender = new WeakReference(sender);
        }
    }

    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        private readonly WeakReference _hub;

        internal Type MessageType { get; }

        internal TinyMessageSubscriptionToken(ITinyMessengerHub hub, Type messageType)
        {
            _hub = new WeakReference(hub);
            MessageType = messageType;
        }

        public void Dispose()
        {
            (_hub.Target as ITinyMessengerHub)?.Unsubscribe(this);
        }
    }

    /// <summary>
    /// Unlike TinyMessenger's hub interface, this one has no PublishAsync and no overloads for
    /// proxies or reference strength.
    /// </summary>
    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;

        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage;

        void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken);

        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }

    /// <summary>
    /// Delivers a published message to every subscriber of its type (or a base type) on the
    /// publishing thread. A subscriber that throws does not stop delivery to the others.
    /// </summary>
    public sealed class TinyMessengerHub : ITinyMessengerHub
    {
        private sealed class Subscription
        {
            public TinyMessageSubscriptionToken Token;
            public Func<object, bool> Filter;
            public Action<object> Deliver;
        }

        private readonly object _lock = new object();
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
        {
            if (deliveryAction == null) throw new ArgumentNullException(nameof(deliveryAction));
            if (messageFilter == null) throw new ArgumentNullException(nameof(messageFilter));
            var token = new TinyMessageSubscriptionToken(this, typeof(TMessage));
            lock (_lock)
            {
                _subscriptions.Add(new Subscription
                {
                    Token = token,
                    Filter = m => m is TMessage t && messageFilter(t),
                    Deliver = m => deliveryAction((TMessage)m)
                });
            }
            return token;
        }

        public void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken)
        {
            lock (_lock)
            {
                _subscriptions.RemoveAll(s => s.Token == subscriptionToken);
            }
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            List<Subscription> targets;
            lock (_lock)
            {
                targets = _subscriptions.Where(s => s.Filter(message)).ToList();
            }
            foreach (var s in targets)
            {
                try
                {
                    s.Deliver(message);
                }
                catch (Exception)
                {
                    // One failing subscriber must not keep the message from the others.
                }
            }
        }
    }
}
