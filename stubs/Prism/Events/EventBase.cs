/*
 * Stand-in for Prism's Prism.Events.EventBase (the Prism package is not served here).
 * Base of every event the aggregator hands out; holds the subscriptions under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Events
{
    public abstract class EventBase
    {
        private readonly List<(SubscriptionToken Token, Delegate Action)> subscriptions = new List<(SubscriptionToken, Delegate)>();

        protected SubscriptionToken InternalSubscribe(Delegate action)
        {
            var token = new SubscriptionToken();
            lock (subscriptions)
            {
                subscriptions.Add((token, action));
            }

            return token;
        }

        protected void InternalUnsubscribe(Delegate action)
        {
            lock (subscriptions)
            {
                subscriptions.RemoveAll(s => s.Action.Equals(action));
            }
        }

        /// <summary>
        /// A copy is taken under the lock, so subscribers may subscribe or unsubscribe while the
        /// event is being published.
        /// </summary>
        protected IReadOnlyList<Delegate> GetSubscribers()
        {
            lock (subscriptions)
            {
                return subscriptions.Select(s => s.Action).ToList();
            }
        }
    }
}
