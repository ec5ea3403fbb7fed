using System.Collections.Generic;

namespace Core.Google.Data.DriveApi.model
{
    /// <summary>
    /// A photo album of the Google account.
    /// </summary>
    public class AlbumData
    {
        public string id { get; set; }

        public string title { get; set; }

        public string mediaItemsCount { get; set; }

        public string coverPhotoBaseUrl { get; set; }
    }

    /// <summary>
    /// The photos service's answer listing albums.
    /// </summary>
    public class AlbumList
    {
        public List<AlbumData> albums { get; set; } = new List<AlbumData>();
    }
}
