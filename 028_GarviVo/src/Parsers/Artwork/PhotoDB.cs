using System.Collections.Generic;

namespace GarviVo.Parsers.Artwork
{
    /// <summary>
    /// Stands in for the device's synced-photo database (Photo Database) parser: it holds the
    /// album list, which the photo readers (PhotoDataAccess) fill from the device's photo library.
    /// </summary>
    internal class PhotoDB
    {
        public ImageAlbumList PhotoAlbumList { get; } = new ImageAlbumList();
    }

    /// <summary>
    /// The photo albums of the synced-photo database, by name.
    /// </summary>
    public class ImageAlbumList : List<string>
    {
    }
}
