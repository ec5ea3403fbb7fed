/*
 * A pub-sub event with no payload, so publishing it only signals that it happened.
 */
using Prism.Events;
using System.Runtime.InteropServices.ComTypes;

namespace Project.Events
{
    public class EventRetryRestore : EventBase
    {
    
    }
}
