/*
 * Holds one artwork image as a key, a width, a height and raw bytes, all through plain get/set
 * properties with no checks; the key starts empty, both sizes start at zero and the bytes stay
 * null until assigned.
 */
namespace GarviVo.Parsers
{
    public class BookArtworkModel
    {
        private string _artworkKey = "";
        private int _artworkWidth = 0;
        private int _artworkHeight = 0;
        /// <summary>
        /// Nothing here checks that the byte length agrees with ArtworkWidth and ArtworkHeight.
        /// </summary>
        private byte[] _artworkByte;

        public string ArtworkKey
        {
            get { return this._artworkKey; }
            set { this._artworkKey = value; }
        }

        public int ArtworkWidth
        {
            get { return this._artworkWidth; }
            set { this._artworkWidth = value; }
        }

        public int ArtworkHeight
        {
            get { return this._artworkHeight; }
            set { this._artworkHeight = value; }
        }

        public byte[] ArtworkByte
        {
            get { return this._artworkByte; }
            set { this._artworkByte = value; }
        }

        public BookArtworkModel()
        { }
    }
}
