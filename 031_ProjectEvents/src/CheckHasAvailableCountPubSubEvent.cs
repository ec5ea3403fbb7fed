/*
 * Publishers send a callback, and subscribers call it to hand back a string-to-bool function.
 */
using System;
using Prism.Events;

namespace Project.Events
{
    public class CheckHasAvailableCountPubSubEvent : EventBase<Action<Func<string, bool>>>
    {
    }
}
