/*
 * The payload is a callback that takes another callback, so subscribers pass in a handler that
 * receives CommitInfo values.
 */
using System;
using Prism.Events;
using Service.DllResSvrLibrary;

namespace Project.Events
{
    public class CommitDevicePubSubEvent : EventBase<Action<Action<CommitInfo>>>
    {

    }
}
