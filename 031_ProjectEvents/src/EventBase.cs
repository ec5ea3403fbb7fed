/*
 * Abstract bases over Prism's PubSubEvent, with and without a payload, from which the event types
 * here derive.
 */
using Prism.Events;

namespace Project.Events
{
    public abstract class EventBase : PubSubEvent
    {
    }

    public abstract class EventBase<T> : PubSubEvent<T>
    {
    }
}
