namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// Stands in for the device's binary music database (iTunesDB / compressed iTunesCDB) parser
    /// and writer: it finds the database file on the device and holds the track and playlist lists,
    /// but does not decode or re-encode the binary sections. On iOS the tracks come from the media
    /// library (MediaTrackOperation), which fills TracksList.
    /// </summary>
    public class MusicDatabase
    {
        private readonly ZenteVan _zenteVan;

        public MusicDatabase(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
            DatabaseRoot = new DatabaseRoot(zenteVan);
        }

        public DatabaseRoot DatabaseRoot { get; private set; }

        internal ZenteVan ZenteVan
        {
            get { return _zenteVan; }
        }

        public TrackList TracksList
        {
            get { return DatabaseRoot.Tracks; }
        }

        public PlaylistList PlaylistsList
        {
            get { return DatabaseRoot.GetPlaylistListV2(); }
        }

        public CompatibilityType Compatibility { get; set; } = CompatibilityType.Unknown;

        private bool _isDirty;

        /// <summary>
        /// Whether the database has changes not yet saved (a track added counts).
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty || TracksList.IsDirty; }
            set
            {
                _isDirty = value;
                TracksList.IsDirty = value;
            }
        }

        public bool DataBaseDamage { get; private set; }

        /// <summary>
        /// The database file's device path: iTunesCDB on iOS devices, iTunesDB on others.
        /// </summary>
        public string DatabasePath
        {
            get { return _zenteVan.FileSystem.ITunesFolderPath + (_zenteVan.DeviceInfo.IsIosDevice ? "/iTunesCDB" : "/iTunesDB"); }
        }

        /// <summary>
        /// Throws InvalidZenteVanDriveException when the device has no database file; an empty
        /// file marks the database damaged.
        /// </summary>
        public void Parse()
        {
            string path = DatabasePath;
            if (!_zenteVan.FileSystem.FileExists(path))
            {
                throw new GarviVo.Exceptions.InvalidZenteVanDriveException("Ex_InvalidZenteVanDrive_NotZenteVan", _zenteVan.FileSystem.DriveLetter);
            }
            DataBaseDamage = _zenteVan.FileSystem.GetFileLength(path) == 0;
            Compatibility = DataBaseDamage ? CompatibilityType.NotWritable : CompatibilityType.Compatible;
        }

        public void AssertIsWritable()
        {
            if (Compatibility != CompatibilityType.Compatible)
            {
                throw new GarviVo.Exceptions.OperationNotAllowedException("Ex_OperationNotAllowed_NotWritable");
            }
        }

        /// <summary>
        /// The binary form is not rewritten (see the class comment): unsaved changes throw and stay
        /// unsaved.
        /// </summary>
        public void Save()
        {
            AssertIsWritable();
            if (IsDirty)
            {
                throw new GarviVo.Exceptions.OperationNotAllowedException("Ex_OperationNotAllowed_NotWritable");
            }
        }
    }

    /// <summary>
    /// The root section of the music database: its version and lists.
    /// </summary>
    public class DatabaseRoot
    {
        private readonly PlaylistList _playlists = new PlaylistList();

        public DatabaseRoot(ZenteVan zenteVan)
        {
            Tracks = new TrackList(zenteVan);
        }

        public int VersionNumber { get; set; }

        public TrackList Tracks { get; private set; }

        public PlaylistList GetPlaylistListV2()
        {
            return _playlists;
        }
    }
}
