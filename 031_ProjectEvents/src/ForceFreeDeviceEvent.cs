/*
 * Publishes a RecordModel with string Name and Number properties to its subscribers.
 */
using Prism.Events;

namespace Project.Events
{
    public class RecordDeviceEvent : EventBase<RecordModel>
    {
        
    }

    public class RecordModel
    {
        public string Name { get; set; }

        public string Number { get; set; }
    }
}
