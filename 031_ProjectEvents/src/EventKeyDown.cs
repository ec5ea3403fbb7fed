/*
 * Relays WPF keyboard KeyEventArgs to subscribers as the payload of a pub-sub event.
 */
using System.Windows.Input;
using Prism.Events;
using System.Windows;

namespace Project.Events
{
    public class EventKeyDown: EventBase<KeyEventArgs>
    {
        
    }
}
