/*
 * Holds one display alarm attached to a calendar event: a key, an entity name, a description, a
 * trigger duration as a long, and an Owner list of keys. It is storage only. Key starts null while
 * the other strings start empty, and Owner starts as an empty list.
 */
using System.Collections.Generic;

namespace GarviVo.Parsers.Information.Model
{
    public class DisplayAlarm
    {
        private string _key;
        private string _recordEntityName = "";
        private string _description = "";
        private long _triggerDuration;
        private List<string> _owner = new List<string>();

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public long TriggerDuration
        {
            get { return _triggerDuration; }
            set { _triggerDuration = value; }
        }
        public List<string> Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public DisplayAlarm()
        {
        }
    }
}
