/*
 * Publishes FlashEventData, which carries an int together with two pointer-sized IntPtr values.
 */
using Prism.Events;
using System;

namespace Project.Events
{
    public class FlashEvent : EventBase<FlashEventData>
    { 
    
    }

    public class FlashEventData
    { 
        public int msg { get; set; }

        public IntPtr wParam { get; set; }

        public IntPtr lParam { get; set; }
    }
}
