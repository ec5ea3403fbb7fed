using System;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One WhatsApp call read from either phone. CallDate is the phone's own stamp (iPhone: seconds
    /// since 2001-01-01 UTC; Android: milliseconds since 1970), CallTime the local time; AndroidData
    /// is the row it was read from on an Android phone.
    /// </summary>
    public class WACall
    {
        public string JidString { get; set; }

        public long Duration { get; set; }

        public double CallDate { get; set; }

        public DateTime CallTime { get; set; }

        public long BytesReceived { get; set; }

        public bool IsMissed { get; set; }

        public bool IsIncoming { get; set; }

        public bool IsVideo { get; set; }

        public int CallResult { get; set; }

        public string call_id { get; set; }

        public string CreateDeviceJid { get; set; }

        public call_log AndroidData { get; set; }

        /// <summary>
        /// The other side's number and name, where the reader knows them.
        /// </summary>
        public string PhoneNumber { get; set; }

        public string FullName { get; set; }
    }
}
