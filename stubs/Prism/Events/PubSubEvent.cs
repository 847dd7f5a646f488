/*
 * Stand-in for Prism's Prism.Events.PubSubEvent<TPayload> (the Prism package is not served
 * here). Publish calls every subscribed action with the payload, on the publisher's thread.
 * Subscribers are held strongly until they unsubscribe.
 */
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return InternalSubscribe(action);
        }

        public void Unsubscribe(Action<TPayload> subscriber)
        {
            InternalUnsubscribe(subscriber);
        }

        public void Publish(TPayload payload)
        {
            foreach (Action<TPayload> subscriber in GetSubscribers())
            {
                subscriber(payload);
            }
        }
    }
}
