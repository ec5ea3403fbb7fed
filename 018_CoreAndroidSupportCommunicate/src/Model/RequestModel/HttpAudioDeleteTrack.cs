using System.Collections.Generic;

namespace Core.AndroidSupport.Model.RequestModel
{
    /// <summary>
    /// The audio items to delete in one request.
    /// </summary>
    public class HttpAudioDeleteTrack
    {
        public List<HttpAudioDeleteItemTrack> delAudioData { get; set; }
    }
}
