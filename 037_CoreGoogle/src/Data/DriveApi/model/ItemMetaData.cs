using System.Collections.Generic;

namespace Core.Google.Data.DriveApi.model
{
    /// <summary>
    /// A photo or video of the Google account; baseUrl is where its content is downloaded.
    /// </summary>
    public class ItemMetaData
    {
        public string id { get; set; }

        public string filename { get; set; }

        public string mimeType { get; set; }

        public string baseUrl { get; set; }
    }

    /// <summary>
    /// The photos service's answer listing photos and videos.
    /// </summary>
    public class PhotoList
    {
        public List<ItemMetaData> mediaItems { get; set; } = new List<ItemMetaData>();

        public List<ItemMetaData> Datas => mediaItems;
    }
}
