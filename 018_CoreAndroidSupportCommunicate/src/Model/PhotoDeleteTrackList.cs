using System.Collections.Generic;

namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The photos to delete in one request.
    /// </summary>
    public class PhotoDeleteTrackList
    {
        public List<PhotoDeleteTrack> delPhotoData { get; set; }
    }
}
