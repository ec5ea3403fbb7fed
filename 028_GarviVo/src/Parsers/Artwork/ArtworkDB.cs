namespace GarviVo.Parsers.Artwork
{
    /// <summary>
    /// Stands in for the device's artwork database (ArtworkDB and its .ithmb image files) parser
    /// and writer: it notes whether the device has one; the images are not decoded or rewritten.
    /// </summary>
    internal class ArtworkDB
    {
        private readonly ZenteVan _zenteVan;

        public ArtworkDB(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
        }

        public bool Exists { get; private set; }

        public string DatabasePath
        {
            get { return _zenteVan.FileSystem.ZenteVanControlPath + "/Artwork/ArtworkDB"; }
        }

        public void Parse()
        {
            Exists = _zenteVan.FileSystem.FileExists(DatabasePath);
        }

        /// <summary>
        /// The images are not rewritten (see the class comment), so saving throws.
        /// </summary>
        public void Save()
        {
            throw new GarviVo.Exceptions.OperationNotAllowedException("Ex_OperationNotAllowed_NotWritable");
        }
    }
}
