using System.Collections.Generic;

namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// The contacts to delete in one request.
    /// </summary>
    public class HttpRequestDelContactTrack
    {
        public List<HttpRequestDelContactItemTrack> delContact { get; set; }
    }
}
