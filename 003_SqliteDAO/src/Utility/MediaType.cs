/*
 * Media kinds as bit values, where combined kinds OR simpler kinds together.
 */
namespace SqliteDAO.Utility
{
  #region enum MediaType
  /// <summary>
  /// Enumeration of known media types.
  /// </summary>
  public enum MediaType
  {
    AudioAndVideo = 0,
    Audio = 1,
    Video = 2,
    Podcast = 4,
    /// <summary>
    /// 6 is Podcast (4) ORed with Video (2).
    /// </summary>
    VideoPodcast = 6,
    Audiobook = 8,
    MusicVideo = 32,
    TVShow = 64,
    /// <summary>
    /// 96 is MusicVideo (32) ORed with TVShow (64).
    /// </summary>
    TVAndMusic = 96,
    Ringtone = 16384,
    Books = 4194304,
    iTunesUGroup = 2097152,
    iTunesU = 2097152 | 1,
    iTunesUVideo = 2097152 | 2,
    PDFBooks = 8388608,
    VoiceMemo = 1048576 | 1
  }
  #endregion

}
