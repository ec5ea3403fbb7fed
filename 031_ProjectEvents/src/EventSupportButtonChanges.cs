/*
 * Sends a single bool value to the subscribers of this pub-sub event.
 */
using Prism.Events;

namespace Project.Events
{
    public class EventSupportButtonChanges: EventBase<bool>
    {
        
    }
}
