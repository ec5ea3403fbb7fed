namespace GarviVo.Parsers.iTunesDB
{
    /// <summary>
    /// The kind of a track as the device's music database stores it. The *_2 values are the
    /// codes the iOS media library (MediaLibrary.sqlitedb, item.media_type) uses for the same
    /// kinds; Photo, PhotoVideo and App are transfer kinds that no database stores.
    /// </summary>
    public enum MediaType : uint
    {
        AudioVideo = 0x0,
        Audio = 0x1,
        Video = 0x2,
        Podcast = 0x4,
        VideoPodcast = 0x6,
        AudioBook = 0x8,
        MusicVideo = 0x20,
        TVShow = 0x40,
        TVAndMusic = 0x60,
        MovieRental = 0x800,
        ITunesU = 0x10000,
        Book = 0x400000,
        VoiceMemo = 0x100000,
        Ringtone = 0x4000,
        Podcast_2 = 0x400,
        TVShow_2 = 0x200,
        ITunesU_2 = 0x2000,
        AudioAndVideo = AudioVideo,
        iTunesUVideo = 0x20000,
        iTunesUGroup = 0x40000,
        PDFBooks = 0x800000,
        Photo = 0x1000000,
        PhotoVideo = 0x2000000,
        App = 0x4000000,
        Movie = Video,
        CompleteTVShow = TVShow,
        Audiobook = AudioBook,
        iTunesU = ITunesU,
        Books = Book,
    }
}
