using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The permissions to ask the phone's user for.
    /// </summary>
    public class HttpRequestPermissionTrack
    {
        public List<HttpRequestPermissionItemTrack> permissions { get; set; }
    }
}
