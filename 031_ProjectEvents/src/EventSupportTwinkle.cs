/*
 * A pub-sub event whose subscribers receive one bool value on each publish.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSupportTwinkle : EventBase<bool>
    {
    }
}
