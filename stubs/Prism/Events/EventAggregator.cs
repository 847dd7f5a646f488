/*
 * Stand-in for Prism's Prism.Events.EventAggregator (the Prism package is not served here).
 * Creates each event type on first request and returns that same instance afterwards.
 */
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType();
                    events[typeof(TEventType)] = existing;
                }

                return (TEventType)existing;
            }
        }
    }
}
