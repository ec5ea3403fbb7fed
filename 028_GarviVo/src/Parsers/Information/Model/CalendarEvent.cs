/*
 * Holds one calendar event: text fields, all-day and reminder flags, a list of DisplayAlarm
 * objects, an optional Recurrent rule, the keys of the calendars it belongs to, and a domain key.
 * Times are stored twice, as DateTime values (TimeStarted, TimeEnded) and as doubles (StartTime,
 * EndTime). Nothing here converts between the two forms, so whoever fills the object must keep
 * them consistent. Lists and strings start empty, while Recurrence starts null.
 */
using System;
using System.Collections.Generic;

namespace GarviVo.Parsers.Information.Model
{
    public class CalendarEvent
    {
        private string _key = "";
        private string _summary = "";
        private List<DisplayAlarm> _alarms = new List<DisplayAlarm>( );
        /// <summary>
        /// Starts null and there is no default rule, so readers must check it before use.
        /// </summary>
        private Recurrent _recurrent;
        private string _recordEntityName = "";
        /// <summary>
        /// Holds a single DateTime despite the plural name, and stays DateTime.MinValue until
        /// assigned.
        /// </summary>
        private DateTime _exceptionDates;
        /// <summary>
        /// Keys of the calendars this event belongs to; starts as an empty list rather than null.
        /// </summary>
        private List<string> _calendarBelong = new List<string>();
        private string _frequency = "";
        private bool _allDay;
        private bool _isReminder;
        private string _location = "";
        private DateTime _timeStarted;
        private DateTime _timeEnded;
        /// <summary>
        /// Numeric forms of the start and end times, kept apart from TimeStarted and TimeEnded;
        /// both default to 0.
        /// </summary>
        private double _startTime;
        private double _endTime;
        
        private string _description = "";
        private string _url = "";
        private string _domainKey = "";

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }
        public string Summary
        {
            get { return _summary; }
            set { _summary = value; }
        }
        public List<DisplayAlarm> Alarms
        {
            get { return _alarms; }
            set { _alarms = value; }
        }
        public Recurrent Recurrence
        {
            get { return _recurrent; }
            set { _recurrent = value; }
        }
        public string RecordEntityName
        {
            get { return _recordEntityName; }
            set { _recordEntityName = value; }
        }
        public DateTime ExceptionDates
        {
            get { return _exceptionDates; }
            set { _exceptionDates = value; }
        }
        public List<string> CalendarBelong
        {
            get { return _calendarBelong; }
            set { _calendarBelong = value; }
        }
        public string Frequency
        {
            get { return _frequency; }
            set { _frequency = value; }
        }
        public bool AllDay
        {
            get { return _allDay; }
            set { _allDay = value; }
        }
        public bool IsReminder
        {
            get { return _isReminder; }
            set { _isReminder = value; }
        }
        public string Location
        {
            get { return _location; }
            set { _location = value; }
        }
        public DateTime TimeStarted
        {
            get { return _timeStarted; }
            set { _timeStarted = value; }
        }
        public DateTime TimeEnded
        {
            get { return _timeEnded; }
            set { _timeEnded = value; }
        }
        public double StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }
        public double EndTime
        {
            get { return _endTime; }
            set { _endTime = value; }
        }
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }

        public string DomainKey
        {
            get { return _domainKey; }
            set { _domainKey = value; }
        }

        public CalendarEvent( )
        {
        }
    }
}
