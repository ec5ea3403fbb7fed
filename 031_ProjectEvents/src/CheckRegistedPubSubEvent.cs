/*
 * Publishers send a callback that subscribers invoke to supply a function mapping an object to a
 * VerifyResult.
 */
using System;
using Prism.Events;
using Service.DllResSvrLibrary;

namespace Project.Events
{
    public class CheckRegistedPubSubEvent : EventBase<Action<Func<object, VerifyResult>>>
    {

    }
}
