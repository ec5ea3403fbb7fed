/*
 * Holds a recurrence rule for a calendar event: a key, a frequency string, an interval as a long,
 * an end date in Until, and an Owner list of keys. Only Owner is initialised; the strings start
 * null and Until defaults to DateTime.MinValue.
 */
using System;
using System.Collections.Generic;

namespace GarviVo.Parsers.Information.Model
{
    public class Recurrent
    {
        private List<String> _owner = new List<string>();

        private string _key;

        private string _frequency;

        private long _interval;

        private string _recordEntityName;

        private DateTime _until;

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
        public long Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }
        public DateTime Until
        {
            get { return _until; }
            set { _until = value; }
        }
        public List<string> Owner
        {
            get { return _owner; }
            set { _owner = value; }
        }

        public Recurrent()
        {
        }
    }
}
