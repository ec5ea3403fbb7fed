namespace Core.Google.AndroidBackup.Models
{
    /// <summary>
    /// A call log entry of an Android backup. type: 1 incoming, 2 outgoing, 5 missed (as Android's
    /// call log); date in milliseconds since 1970, duration in seconds.
    /// </summary>
    public class Call
    {
        public string number { get; set; }

        public int type { get; set; }

        public long duration { get; set; }

        public long date { get; set; }
    }
}
