using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// One file to upload to the phone: sourceUrl is the local file, attributes go with it.
    /// </summary>
    public class ImportRequestEntity
    {
        public string requestUrl { get; set; }

        public string ip { get; set; }

        public string sourceUrl { get; set; }

        public Dictionary<string, string> attributes { get; } = new Dictionary<string, string>();
    }
}
