/*
 * Declares a Prism pub-sub event whose subscribers receive a single string payload.
 */
using Prism.Events;
using Project.Events.Language;

namespace Project.Events
{
    public class BuyUrlTraceEvent : EventBase<string>
    {
    }

}
