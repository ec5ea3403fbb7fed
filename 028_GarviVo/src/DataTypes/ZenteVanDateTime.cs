using System;
using GarviVo.Parsers;

namespace GarviVo.DataTypes
{
	/// <summary>
	/// Class for the handling of the zenteVan's strange date and time stamp.
	/// It also implements IComparable to make it possible to sort 
	/// lists of ZenteVanDateTime.
	/// </summary>
	public class ZenteVanDateTime : IComparable
	{
		/// <summary>
		/// Both fields are set only in the constructors, so nothing outside can change them.
		/// </summary>
		private uint _timeStamp;
		private DateTime _dateTime;

		/// <summary>
		/// Constructor for the class with a uint timestamp in zenteVan format
		/// given as input.
		/// </summary>
		/// <param name="timestamp">The zenteVan timestamp</param>
		public ZenteVanDateTime(uint timestamp)
		{
			_dateTime = Helpers.GetDateTimeFromTimeStamp(timestamp);
			_timeStamp = timestamp;
		}

        /// <summary>
        /// Constructor for the class with a uint timestamp counted from 1970
        /// or from 2001, shifted by the given offset.
        /// </summary>
        /// <param name="timestamp">The timestamp</param>
        public ZenteVanDateTime(uint timestamp, Int64 timeOffset,bool Statup1970)
        {
            if (Statup1970)
            {
                _dateTime = Helpers.GetDateTimeFromTimeStamp1970(timestamp, timeOffset);
            }
            else
            {
                _dateTime = Helpers.GetDateTimeFromTimeStamp2001(timestamp, timeOffset);
            }
            // Keeps the raw stamp exactly as read, because the epoch and offset affect only
            // DateTime, not TimeStamp.
            _timeStamp = timestamp;
        }

		/// <summary>
		/// Constructor for the class with a DataTime object
		/// </summary>
		/// <param name="date"></param>
		public ZenteVanDateTime(DateTime date)
		{
			_dateTime = date;
			// The stamp is derived from the given date, so TimeStamp follows whatever the caller
			// passed in.
			_timeStamp = Helpers.GetTimeStampFromDate(_dateTime);
		}

		/// <summary>
		/// Returns the represented zenteVan timestamp as a System date and time object of type DateTime.
		/// </summary>
		public DateTime DateTime
		{
			get
			{
				return _dateTime;
			}
		}

		/// <summary>
		/// The raw zenteVan timestamp
		/// </summary>
		public uint TimeStamp
		{
			get
			{
				return _timeStamp;
			}
		}

		/// <summary>
		/// Returns a string representation of the zenteVan DateTime
		/// </summary>
		/// <returns>A string representation of the zenteVan DateTime</returns>
		public override string ToString()
		{
			// A zero stamp displays as an empty string rather than as a converted date.
			if(_timeStamp == 0)
				return string.Empty;
			// Uses the current culture's default date and time format.
			return _dateTime.ToString();
		}

		/// <summary>
		/// Compares this ZenteVanDateTime to another ZenteVanDateTime. This is needed in order to sort a
		/// list of ZenteVanDateTimes.
		/// </summary>
		/// <param name="obj">The ZenteVanDateTime to compare this ZenteVanDateTime to</param>
		/// <returns>-1 if this ZenteVanDateTime is earlier than the other ZenteVanDateTime
		/// 0 if this ZenteVanDateTime and the other ZenteVanDateTime are the same
		/// 1 if this ZenteVanDateTime is later than the other ZenteVanDateTime
		/// </returns>
		public int CompareTo(Object obj)
		{
			// Orders by DateTime, not by the raw TimeStamp. Another type throws
			// InvalidCastException, and null throws NullReferenceException.
			return (this.DateTime.CompareTo(((ZenteVanDateTime) obj).DateTime));
		}
	}
}
