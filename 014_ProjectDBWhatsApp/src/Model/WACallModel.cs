namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One WhatsApp call as the iPhone's call database lists it; CallDate is seconds since
    /// 2001-01-01 (UTC).
    /// </summary>
    public class WACallModel
    {
        public string JidString { get; set; }

        public long Duration { get; set; }

        public double CallDate { get; set; }

        public bool IsMissed { get; set; }

        public bool IsIncoming { get; set; }

        public bool IsVideo { get; set; }

        /// <summary>
        /// The other side's number, name and picture file, where the reader knows them.
        /// </summary>
        public string JidContact { get; set; }

        public string FullName { get; set; }

        public string HeadPath { get; set; }
    }
}
