/*
 * Publishes an OpenSupportWindowParameter to subscribers. The parameter bundles an int check type,
 * a bool for online support and a string.
 */
using System.Windows;
using Prism.Events;

namespace Project.Events
{
    public class EventOpenSupportWindow: EventBase<OpenSupportWindowParameter>
    {
        
    }

    public class OpenSupportWindowParameter
    {
        public int checkType { get; set; }

        public bool IsShowOlineSupport { get; set; }

        public string el { get; set; }
    }
}
