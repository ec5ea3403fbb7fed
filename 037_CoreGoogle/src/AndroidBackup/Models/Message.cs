using System.Collections.Generic;

namespace Core.Google.AndroidBackup.Models
{
    /// <summary>
    /// A text message of an Android backup. type: 1 received, 2 sent (as Android's SMS store);
    /// date and date_sent in milliseconds since 1970.
    /// </summary>
    public class Message
    {
        public List<string> recipients { get; set; } = new List<string>();

        public string body { get; set; }

        public long date { get; set; }

        public long date_sent { get; set; }

        public int type { get; set; }
    }
}
