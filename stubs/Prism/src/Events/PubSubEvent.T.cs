// Stands in for Prism's PubSubEvent<TPayload> (Prism is not served here): an event that carries a payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            InternalUnsubscribe(action);
        }

        /// <summary>
        /// Calls every live subscriber with the payload, on the publisher's thread.
        /// </summary>
        public void Publish(TPayload payload)
        {
            foreach (Delegate subscriber in GetLiveSubscribers())
            {
                ((Action<TPayload>)subscriber)(payload);
            }
        }
    }
}
