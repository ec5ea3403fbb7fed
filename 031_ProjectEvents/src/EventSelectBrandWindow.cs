/*
 * A pub-sub event that carries a single string payload to its subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSelectBrandWindow : EventBase<string>
    {

    }

}
