using System.Collections.Generic;

namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// The call log entries to delete in one request.
    /// </summary>
    public class HttpRequestDelCallLogTrack
    {
        public List<HttpRequestDelCallLogItemTrack> delCalllog { get; set; }
    }
}
