/*
 * Stand-in for Prism's Prism.Events.IEventAggregator (the Prism package is not served here).
 * Hands out one shared instance per event type.
 */
namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }
}
