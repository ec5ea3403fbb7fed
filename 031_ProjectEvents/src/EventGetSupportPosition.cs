/*
 * Publishers send a callback, and a subscriber calls it to hand back a function that produces a
 * WPF Rect.
 */
using Prism.Events;
using System;
using System.Windows;

namespace Project.Events
{
    public class EventGetSupportPosition : EventBase<Action<Func<Rect>>>
    { 

    }
}
