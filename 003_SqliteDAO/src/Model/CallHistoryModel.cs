using System;

namespace SqliteDAO.Model
{
    /// <summary>
    /// One call of the iPhone's call history.
    /// </summary>
    public class CallHistoryModel
    {
        /// <summary>
        /// The other party's number or address.
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Seconds.
        /// </summary>
        public double Duration { get; set; }

        /// <summary>
        /// When the call began (local time).
        /// </summary>
        public DateTime Date { get; set; }

        public CallingFlags CallingType { get; set; }
    }
}
