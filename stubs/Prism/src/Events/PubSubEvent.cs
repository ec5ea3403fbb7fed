// Stands in for Prism's PubSubEvent (Prism is not served here): an event without payload.
using System;

namespace Prism.Events
{
    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action)
        {
            InternalSubscribe(action);
        }

        public void Unsubscribe(Action action)
        {
            InternalUnsubscribe(action);
        }

        /// <summary>
        /// Calls every live subscriber on the publisher's thread.
        /// </summary>
        public void Publish()
        {
            foreach (Delegate subscriber in GetLiveSubscribers())
            {
                ((Action)subscriber)();
            }
        }
    }
}
