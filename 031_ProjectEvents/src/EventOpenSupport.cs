/*
 * A pub-sub event that carries one bool flag to its subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventOpenSupport : EventBase<bool>
    {
    }
}
