/*
 * A pub-sub event with no payload, so publishing it only signals that it happened.
 */
namespace Project.Events
{
    public class WindowActivated: EventBase
    {

    }
}
