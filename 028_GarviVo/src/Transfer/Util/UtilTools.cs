/*
 * Builds NewTrack records from several sources and gives each a DBMediaType. Media files are read
 * tag by tag through MediaTypeDll, while iTunes entities, Track objects and TrackFromSqlite rows
 * are copied field by field, and blank tracks fill in defaults without reading tags. The media
 * type comes from a number carried by the import entity, from the selected category node, or from
 * video status plus file extension, and that last rule needs IsVideo set first. The rest loads
 * embedded config resources and checks them, reads a decrypted integer from an INI file, and
 * issues eight-digit random IDs.
 */
using System;
using System.Data;
using System.Windows;
using System.Drawing;
using System.Data.SqlClient;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Principal;
using GarviVo.CommonEnum;
using GarviVo.Parsers;
using GarviVo.Converter.MediaInfo;
using GarviVo.Util;
using GarviVo.Transfer.Util;
using GarviVo.Transfer.Entity;
using GarviVo.Parsers.iTunesDB;
using GarviVo.ParsesSqlite;

namespace GarviVo.Transfer.Util
{
    /// <summary>
    /// Holds only static members shared by all callers; the Random instance and the Extension
    /// string are its only state.
    /// </summary>
    public class UtilTools
    {
        #region Analyze Track
        /// <summary>
        /// Reads the tags of entity.FilePath into a new NewTrack, then sets DBMediaType through
        /// GetMediaType from the entity's type number or the selected node. Returns null, without
        /// opening the file, when the media library reports an empty version string, so callers
        /// must handle null.
        /// </summary>
        public static NewTrack AnalyCreateTrack(TrackImportEntity entity, ref Nodes selectNode)
        {
            NewTrack tempT = new NewTrack();

            MediaTypeDll mediatypedll = new MediaTypeDll();
            if (mediatypedll.Option("Info_Version", "").Length == 0)
            {
                return null;
            }
            mediatypedll.Option("Info_Parameters");
            mediatypedll.Option("Info_Codecs");
            // Every Get below reads from the file opened here, and it stays open until Close near
            // the end.
            mediatypedll.Open(entity.FilePath);

            // FilePath takes the full name reported by the library rather than entity.FilePath,
            // and the title fallback and extension check below use this value.
            tempT.FilePath = mediatypedll.Get(StreamKind.General, 0, "CompleteName");
            tempT.Album = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album"));
            tempT.Artist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Performer"));
            // Empty tag values become "0" so Convert does not see an empty string; a non-empty
            // value that is not a plain unsigned integer still throws from Convert.ToUInt32. The
            // bitrate is divided by 1000, so a reported "320000" becomes 320, and integer division
            // drops the rest, so "127999" gives 127.
            tempT.Bitrate = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "BitRate")) ? "0" : mediatypedll.Get(StreamKind.Audio, 0, "BitRate")) / 1000;
            tempT.Genre = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Genre"));
            // Duration is stored as reported, with no unit conversion; an empty value gives 0.
            tempT.Length = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Duration")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Duration"));
            tempT.TrackNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position"));
            tempT.AlbumArtist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album/Performer"));
            tempT.Composer = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Composer"));
            try
            {
                // Removes the text "UTC" before parsing and keeps only the year, so "UTC
                // 2009-05-01" parses as " 2009-05-01" and yields 2009. A missing value or any text
                // DateTime.Parse rejects lands in the catch and sets 0.
                tempT.Year = Convert.ToUInt32(DateTime.Parse(mediatypedll.Get(StreamKind.General, 0, "Recorded_Date").Replace("UTC", "")).Year.ToString());
            }
            catch
            {
                tempT.Year = 0;
            }
            tempT.Comments = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Comment"));
            tempT.DiscNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position"));
            tempT.TotalDiscCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total"));
            tempT.AlbumTrackCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total"));
            tempT.Title = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Title"));
            // When the library gives only the General kind, video status falls back to the file
            // extension; otherwise the Video bit of the kind flags decides.
            if (mediatypedll.MediaKind == MediaTypes.General)//general is undefined by MediaInfo now. In approaching versions, MediaInfo will suppor Media Kind Detection
            {
                tempT.IsVideo = IsVideoFile(tempT.FilePath);
            }
            else
            {
                // A bit test, so a kind that combines Video with other flags still counts as
                // video.
                tempT.IsVideo = (((int)mediatypedll.MediaKind & (int)MediaTypes.Video) == (int)MediaTypes.Video);
            }
            if (string.IsNullOrEmpty(tempT.Title))
            {
                // With no Title tag the file name minus its extension is used, e.g.
                // "C:\Music\song.mp3" gives "song".
                var filename = new FileInfo(tempT.FilePath).Name;
                tempT.Title = Path.GetFileNameWithoutExtension(filename);
            }

            // The sample rate is read from the first audio stream; an empty value gives 0.
            tempT.SampleRate = Convert.ToInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate")) ? "0" : mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate"));
            // Must follow the IsVideo assignment, since the podcast and iTunes U category rules
            // read IsVideo.Value.
            GetMediaType(entity, ref tempT, ref selectNode);
            // The file is closed only after every tag, including the sample rate, has been read.
            mediatypedll.Close();
            System.GC.Collect();
            return tempT;
        }

        /// <summary>
        /// Same tag mapping as the TrackImportEntity overload, but the media type comes from video
        /// status and extension alone through CheckMediaType(ref NewTrack), with no entity or node.
        /// Returns null when the library version string is empty.
        /// </summary>
        public static NewTrack AnalyCreateTrack(string filePath)
        {
            NewTrack tempT = new NewTrack();

            MediaTypeDll mediatypedll = new MediaTypeDll();
            if (mediatypedll.Option("Info_Version", "").Length == 0)
            {
                return null;
            }
            mediatypedll.Option("Info_Parameters");
            mediatypedll.Option("Info_Codecs");
            mediatypedll.Open(filePath);

            tempT.FilePath = mediatypedll.Get(StreamKind.General, 0, "CompleteName");
            tempT.Album = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album"));
            tempT.Artist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Performer"));
            tempT.Bitrate = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "BitRate"))?"0":mediatypedll.Get(StreamKind.Audio, 0, "BitRate")) / 1000;
            tempT.Genre = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Genre"));
            tempT.Length = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Duration")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Duration"));
            tempT.TrackNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position"));
            tempT.AlbumArtist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album/Performer"));
            tempT.Composer = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Composer"));
            try
            {
                tempT.Year = Convert.ToUInt32(DateTime.Parse(mediatypedll.Get(StreamKind.General, 0, "Recorded_Date").Replace("UTC", "")).Year.ToString());
            }
            catch
            {
                tempT.Year = 0;
            }
            tempT.Comments = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Comment"));
            tempT.DiscNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position"));
            tempT.TotalDiscCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total"));
            tempT.AlbumTrackCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total"));
            tempT.Title = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Title"));
            if (mediatypedll.MediaKind == MediaTypes.General)//general is undefined by MediaInfo now. In approaching versions, MediaInfo will suppor Media Kind Detection
            {
                tempT.IsVideo = IsVideoFile(tempT.FilePath);
            }
            else
            {
                tempT.IsVideo = (((int)mediatypedll.MediaKind & (int)MediaTypes.Video) == (int)MediaTypes.Video);
            }
            if (string.IsNullOrEmpty(tempT.Title))
            {
                var filename = new FileInfo(tempT.FilePath).Name;
                tempT.Title = Path.GetFileNameWithoutExtension(filename);
            }
            
            tempT.SampleRate = Convert.ToInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate")) ? "0" : mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate"));
            // IsVideo was set above, which CheckMediaType needs because it reads IsVideo.Value.
            CheckMediaType(ref tempT);
            mediatypedll.Close();
            System.GC.Collect();
            return tempT;
        }

        /// <summary>
        /// Not check mediatype
        /// </summary>
        public static NewTrack AnalyCreateTrack(iTunesAnalyze.Entity.Track entity, bool containRatingAndPlayCount)
        {
            // Same tag mapping as the file-path overloads, reading entity.Location, but
            // DBMediaType is copied from entity.MediaType instead of being derived. Play count,
            // rating and last-played time come from the entity only when containRatingAndPlayCount
            // is true and are zeroed otherwise. Returns null when the library version string is
            // empty.
            NewTrack tempT = new NewTrack();

            MediaTypeDll mediatypedll = new MediaTypeDll();
            if (mediatypedll.Option("Info_Version", "").Length == 0)
            {
                return null;
            }
            mediatypedll.Option("Info_Parameters");
            mediatypedll.Option("Info_Codecs");
            mediatypedll.Open(entity.Location);

            tempT.FilePath = mediatypedll.Get(StreamKind.General, 0, "CompleteName");
            tempT.Album = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album"));
            tempT.Artist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Performer"));
            tempT.Bitrate = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "BitRate")) ? "0" : mediatypedll.Get(StreamKind.Audio, 0, "BitRate")) / 1000;
            tempT.Genre = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Genre"));
            tempT.Length = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Duration")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Duration"));
            tempT.TrackNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position"));
            tempT.AlbumArtist = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Album/Performer"));
            tempT.Composer = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Composer"));
            try
            {
                tempT.Year = Convert.ToUInt32(DateTime.Parse(mediatypedll.Get(StreamKind.General, 0, "Recorded_Date").Replace("UTC", "")).Year.ToString());
            }
            catch
            {
                tempT.Year = 0;
            }
            tempT.Comments = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Comment"));
            tempT.DiscNumber = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position"));
            tempT.TotalDiscCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Part/Position_Total"));
            tempT.AlbumTrackCount = Convert.ToUInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total")) ? "0" : mediatypedll.Get(StreamKind.General, 0, "Track/Position_Total"));
            tempT.Title = Helpers.CheckEncode(mediatypedll.Get(StreamKind.General, 0, "Title"));
            if (mediatypedll.MediaKind == MediaTypes.General)//general is undefined by MediaInfo now. In approaching versions, MediaInfo will suppor Media Kind Detection
            {
                tempT.IsVideo = IsVideoFile(tempT.FilePath);
            }
            else
            {
                tempT.IsVideo = (((int)mediatypedll.MediaKind & (int)MediaTypes.Video) == (int)MediaTypes.Video);
            }
            if (string.IsNullOrEmpty(tempT.Title))
            {
                var filename = new FileInfo(tempT.FilePath).Name;
                tempT.Title = Path.GetFileNameWithoutExtension(filename);
            }

            tempT.SampleRate = Convert.ToInt32(string.IsNullOrEmpty(mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate")) ? "0" : mediatypedll.Get(StreamKind.Audio, 0, "SamplingRate"));
            if (containRatingAndPlayCount) //iTunes
            {
                tempT.PlayCount = entity.Playcount;
                tempT.Rating = entity.Rating;
                tempT.LastPlayedInt = (uint)entity.Lastplaydate;
            }
            else //Music
            {
                tempT.PlayCount = 0;
                tempT.Rating = 0;
                tempT.LastPlayedInt = 0;
            }
            // The entity's stored type is used as is, so the video flag read from the file does
            // not affect DBMediaType here.
            tempT.DBMediaType = entity.MediaType;
            mediatypedll.Close();
            System.GC.Collect();
            return tempT;
        }

        /// <summary>
        /// Not check mediatype
        /// </summary>
        public static NewTrack AnalyCreateTrack(Track track, bool containRatingAndPlayCount)
        {
            // Copies an already-parsed Track without opening the file, so no media library is
            // needed and null is never returned. Length takes the millisecond value of
            // track.Length, rating and play data are copied only when containRatingAndPlayCount is
            // true, and ArtworkFile is set to empty.
            NewTrack tempT = new NewTrack();

            tempT.FilePath = track.FilePath;
            tempT.Album = track.Album;
            tempT.Artist = track.Artist;
            tempT.Bitrate = track.Bitrate;
            tempT.Genre = track.Genre;
            tempT.Length = track.Length.MilliSeconds;
            tempT.TrackNumber = track.TrackNumber;
            tempT.AlbumArtist = track.AlbumArtist;
            tempT.Composer = track.Composer;
            tempT.Year = track.Year;
            tempT.Comments = track.Comment;
            tempT.DiscNumber = track.DiscNumber;
            tempT.TotalDiscCount = track.TotalDiscCount;
            tempT.AlbumTrackCount = track.AlbumTrackCount;
            tempT.Title = track.Title;
            tempT.IsVideo = track.IsVideo;
            tempT.SampleRate = (int)track.SampleRate;
            if (containRatingAndPlayCount) //iTunes
            {
                tempT.PlayCount = track.PlayCount;
                // Rating takes Ratingnum from the track's rating object.
                tempT.Rating = track.Rating.Ratingnum;
                tempT.LastPlayedInt = track.DateLastPlayed.TimeStamp;
            }
            else //Music
            {
                tempT.PlayCount = 0;
                tempT.Rating = 0;
                tempT.LastPlayedInt = 0;
            }
            tempT.DBMediaType = track.MediaType;
            tempT.ArtworkFile = "";

            return tempT;
        }

        /// <summary>
        /// Maps a TrackFromSqlite row the same way as the Track overload, deriving the path and the
        /// video flag from row fields instead of reading the file.
        /// </summary>
        public static NewTrack AnalyCreateTrack(TrackFromSqlite track, bool containRatingAndPlayCount)
        {
            NewTrack tempT = new NewTrack();

            // Joins the folder and location, then turns every forward slash into a backslash, so
            // "C:\iPod" plus "Music/F00/A.mp3" gives "C:\iPod\Music\F00\A.mp3". If Location is
            // rooted, Path.Combine returns it alone.
            tempT.FilePath = Path.Combine(track.Path, track.Location).Replace("/","\\");
            tempT.Album = track.Album;
            tempT.Artist = track.Artist;
            tempT.Bitrate = track.Bitrate;
            tempT.Genre = track.Genre;
            tempT.Length = track.TrackLength.MilliSeconds;
            tempT.TrackNumber = track.TrackNumber;
            tempT.AlbumArtist = track.AlbumArtist;
            tempT.Composer = track.Composer;
            tempT.Year = track.Year;
            tempT.Comments = track.Comment;
            tempT.DiscNumber = track.DiscNumber;
            tempT.TotalDiscCount = track.DiscCount;
            tempT.AlbumTrackCount = track.TrackCount;
            tempT.Title = track.Title;
            // Counts as video when Kind contains "video" in any letter case, e.g. "MPEG-4 video
            // file"; any other Kind counts as audio.
            tempT.IsVideo = ((track.Kind.ToLower().Contains("video")));
            tempT.SampleRate = (int)track.SampleRate;
            if (containRatingAndPlayCount) //iTunes
            {
                tempT.PlayCount = track.PlayCountUser;
                tempT.Rating = track.UserRating;
                tempT.LastPlayedInt = track.DatePlayed.TimeStamp;
            }
            else //Music
            {
                tempT.PlayCount = 0;
                tempT.Rating = 0;
                tempT.LastPlayedInt = 0;
            }
            // DBMediaType comes from the row's Mediakind, not from Kind.
            tempT.DBMediaType = track.Mediakind;
            tempT.ArtworkFile = "";

            return tempT;
        }

        /// <summary>
        /// blank track ,can not play
        /// </summary>
        /// <param name="entityInfo"></param>
        /// <param name="selectNode"></param>
        /// <returns></returns>
        public static NewTrack CreateBlankTrack(ref TrackImportEntity entityInfo, ref Nodes selectNode)
        {
            // Fills a NewTrack with empty strings and zeros without reading tags, keeping only the
            // path, a title from the file name and video status from the extension. DBMediaType is
            // then chosen by GetMediaType, the same way as for an analysed file.
            NewTrack tempT = new NewTrack();
            tempT.FilePath = entityInfo.FilePath;
            tempT.Album = "";
            tempT.Artist = "";
            tempT.Bitrate = 0;
            tempT.Genre = "";
            tempT.Length = 0;
            tempT.TrackNumber = 0;
            tempT.AlbumArtist = "";
            tempT.Composer = "";
            tempT.Year = 0;
            tempT.Comments = "";
            tempT.DiscNumber = 0;
            tempT.TotalDiscCount = 0;
            tempT.AlbumTrackCount = 0;
            // IsVideo must be set before GetMediaType, whose category rules read IsVideo.Value.
            tempT.IsVideo = IsVideoFile(tempT.FilePath);
            tempT.Title = Path.GetFileNameWithoutExtension(entityInfo.FilePath);
            tempT.SampleRate = 0;
            GetMediaType(entityInfo, ref tempT, ref selectNode);
            return tempT;        
        }

        /// <summary>
        /// Blank-track version for a bare path; DBMediaType follows the video flag and extension
        /// rules of CheckMediaType(ref NewTrack).
        /// </summary>
        public static NewTrack CreateBlankTrack(string filePath)
        {
            NewTrack tempT = new NewTrack();
            tempT.FilePath = filePath;
            tempT.Album = "";
            tempT.Artist = "";
            tempT.Bitrate = 0;
            tempT.Genre = "";
            tempT.Length = 0;
            tempT.TrackNumber = 0;
            tempT.AlbumArtist = "";
            tempT.Composer = "";
            tempT.Year = 0;
            tempT.Comments = "";
            tempT.DiscNumber = 0;
            tempT.TotalDiscCount = 0;
            tempT.AlbumTrackCount = 0;
            tempT.IsVideo = IsVideoFile(tempT.FilePath);
            tempT.Title = Path.GetFileNameWithoutExtension(filePath);
            tempT.SampleRate = 0;
            CheckMediaType(ref tempT);
            return tempT;
        }

        /// <summary>
        /// Builds a track from the iTunes entity's own fields without opening the file; numeric
        /// fields are cast to uint, fields the entity lacks stay empty or zero, and DBMediaType is
        /// copied from the entity.
        /// </summary>
        public static NewTrack CreateBlankTrack(ref iTunesAnalyze.Entity.Track entityInfo)
        {
            NewTrack tempT = new NewTrack();
            tempT.FilePath = entityInfo.Location;
            tempT.Album = entityInfo.Album;
            tempT.Artist = entityInfo.Artist;
            tempT.Bitrate = (uint)entityInfo.Bitrate;
            tempT.Genre = entityInfo.Genre;
            tempT.Length = (uint)entityInfo.Size;
            tempT.TrackNumber = 0;
            tempT.AlbumArtist = "";
            tempT.Composer = "";
            tempT.Year = (uint)entityInfo.Year;
            tempT.Comments = "";
            tempT.DiscNumber = 0;
            tempT.TotalDiscCount = 0;
            tempT.AlbumTrackCount = 0;
            tempT.IsVideo = entityInfo.IsVideo;
            tempT.Title = Path.GetFileNameWithoutExtension(entityInfo.Location);
            tempT.SampleRate = entityInfo.Samplerate;
            tempT.DBMediaType = entityInfo.MediaType;
            return tempT;
        }
        

        /// <summary>
        /// Decides video status by extension alone: .m4v, .mp4, .mov and .wmv in any letter case
        /// return true, while a null path or any other extension returns false. So an audio-only
        /// .mp4 also counts as video.
        /// </summary>
        private static bool IsVideoFile(string FilePath)
        {
            if (FilePath != null && FilePath.EndsWith(".m4v", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            if (FilePath != null && FilePath.EndsWith(".mp4", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            if (FilePath != null && FilePath.EndsWith(".mov", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            if (FilePath != null && FilePath.EndsWith(".wmv", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses how DBMediaType is set: a positive MediaTypeInt on the entity is cast to
        /// MediaType directly, otherwise the selected node decides. The cast does not check that
        /// the number is a defined MediaType member.
        /// </summary>
        private static void GetMediaType(TrackImportEntity entityInfo, ref NewTrack newTrack, ref Nodes selectNode)
        {
            //if MediaTypeInt > 0, it is iTunes function, otherwise, it's iOS function
            if (entityInfo.MediaTypeInt > 0)//iTunes
            {
                newTrack.DBMediaType = (MediaType)entityInfo.MediaTypeInt;
                if (newTrack.DBMediaType == MediaType.iTunesUGroup)
                {
                    // iTunesUGroup is stored as plain iTunesU, so the group value never reaches
                    // DBMediaType through this path.
                    newTrack.DBMediaType = MediaType.iTunesU;
                }
            }
            else//Catergory
            {
                CheckMediaType(ref newTrack, ref selectNode);
            }
        }

        /// <summary>
        /// Sets Video or Audio from IsVideo, then lets the extension override it: .m4b gives
        /// Audiobook and .m4r gives Ringtone, even when IsVideo is true. IsVideo must have a value,
        /// since .Value on an empty nullable throws InvalidOperationException, and FilePath must
        /// not be null.
        /// </summary>
        private static void CheckMediaType(ref NewTrack newTrack)
        {
            newTrack.DBMediaType = newTrack.IsVideo.Value ? MediaType.Video : MediaType.Audio;
            //check m4b(audiobook), m4r(ringtone) later
            if (newTrack.FilePath.EndsWith(".m4b", StringComparison.InvariantCultureIgnoreCase))
            {
                newTrack.DBMediaType = MediaType.Audiobook;
            }
            else if (newTrack.FilePath.EndsWith(".m4r", StringComparison.InvariantCultureIgnoreCase))
            {
                newTrack.DBMediaType = MediaType.Ringtone;
            }
        }

        /// <summary>
        /// Maps the selected category node to a media type; podcasts and iTunes U split on IsVideo,
        /// e.g. a video file under Category_PodCasts becomes VideoPodcast and an audio file becomes
        /// Podcast.
        /// </summary>
        private static void CheckMediaType(ref NewTrack newTrack, ref Nodes nodeType)
        {
            switch (nodeType)
            {
                case Nodes.Category_Movies:
                    newTrack.DBMediaType = MediaType.Video;
                    break;
                case Nodes.Category_Music:
                    newTrack.DBMediaType = MediaType.Audio;
                    break;
                case Nodes.Category_MusicVideo:
                    newTrack.DBMediaType = MediaType.MusicVideo;
                    break;
                case Nodes.Category_PodCasts:
                    if (newTrack.IsVideo.Value)
                    {
                        newTrack.DBMediaType = MediaType.VideoPodcast;
                    }
                    else
                    {
                        newTrack.DBMediaType = MediaType.Podcast;
                    }
                    break;
                case Nodes.Category_Ringtone:
                    newTrack.DBMediaType = MediaType.Ringtone;
                    break;
                case Nodes.Category_TVShow:
                    newTrack.DBMediaType = MediaType.TVShow;
                    break;
                case Nodes.Category_VoiceMemos:
                    newTrack.DBMediaType = MediaType.VoiceMemo;
                    break;
                case Nodes.Category_Audiobook:
                    newTrack.DBMediaType = MediaType.Audiobook;
                    break;
                case Nodes.Category_iTunesU:
                    if (newTrack.IsVideo.Value)
                    {
                        newTrack.DBMediaType = MediaType.iTunesUVideo;
                    }
                    else
                    {
                        newTrack.DBMediaType = MediaType.iTunesU;
                    }
                    break;
                // All-media and any unlisted node fall back to the video flag and extension rules.
                case Nodes.Category_AllMedia:
                    CheckMediaType(ref newTrack);
                    break;
                // These three nodes leave DBMediaType as it already is.
                case Nodes.Category_FileSystem:
                case Nodes.Category_Applications:
                case Nodes.Category_iTunesLib:
                    break;
                default:
                    CheckMediaType(ref newTrack);
                    break;

            }
        }

        /// <summary>
        /// Treats the file as a recording when its last 116 bytes, decoded as UTF-8 and lowercased,
        /// contain "voicememo" or end with "00000000 00000000". The file must be at least 116 bytes
        /// long, since a shorter one gives a negative seek position, which FileStream rejects.
        /// </summary>
        private static bool CheckMediaM4aIsRecording(string path)
        {
            bool isRecording = false;
            FileStream fs = File.Open(path, FileMode.Open, FileAccess.ReadWrite);
            fs.Seek(fs.Length - 116, SeekOrigin.Begin);
            BinaryReader r = new System.IO.BinaryReader(fs);
            byte[] bytes = r.ReadBytes(116);
            r.Close();
            fs.Close();
            // Bytes that are not valid UTF-8 become replacement characters, so the text checks
            // below still run on the rest.
            string str0 = System.Text.Encoding.UTF8.GetString(bytes);
            if (!string.IsNullOrEmpty(str0))
            {
                str0 = str0.ToLower();
                if (str0.Contains("voicememo"))
                {
                    isRecording = true;
                }
                else if (str0.EndsWith("00000000 00000000"))
                {
                    isRecording = true;
                }
                else
                {
                    isRecording = false;
                }
            }
            return isRecording;
        }
        #endregion


        #region Init resource
        /// <summary>
        /// Initialize avrodevice config resource
        /// </summary>
        /// <param name="tempPath">temp path of resource</param>
        /// <returns>whether the config file is valid</returns>
        public static bool InitResource(string tempPath, out string IniSourcePath, out string CigPath)
        {
            // Returns whether the loaded Config.ini exists with content; a zero-length file is
            // deleted by that check. CigPath is set to Cig.dll in the application base folder
            // without any check.
            IniSourcePath = iTunesAPI.LoadResource(tempPath, "GarviVo.Lib.Config.ini", "Config.ini");
            CigPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cig.dll");
            return CheckFileEffective(IniSourcePath);
        }


        /// <summary>
        /// Returns the loaded iTunesCDB path when the file exists with content, and an empty string
        /// otherwise; a zero-length file is deleted by the check.
        /// </summary>
        public static string InitResourceiTunesCDB(string tempPath)
        {
            // Load iTunesCDB
            string iTunesCDBFilePath = iTunesAPI.LoadResource(tempPath, "GarviVo.Lib.iTunesCDB", "iTunesCDB");
            if (CheckFileEffective(iTunesCDBFilePath))
            {
                return iTunesCDBFilePath;
            }
            return "";
        }

        /// <summary>
        /// True only for an existing file longer than zero bytes. An existing empty file is deleted
        /// as a side effect, and a missing file simply gives false.
        /// </summary>
        private static bool CheckFileEffective(string filepath)
        {
            System.IO.FileInfo confInfo = new System.IO.FileInfo(filepath);
            bool result = false;
            if (confInfo.Exists)
            {
                if (confInfo.Length > 0)
                {
                    result = true;
                }
                else
                {
                    confInfo.Delete();
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        #endregion

        #region Get DiscDriver offset value
        /// <summary>
        /// Get the offset from DiscDriver ini file
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="Section"></param>
        /// <param name="keyStr"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static bool GetIniValue(string filePath, string Section, string keyStr, out int offset)
        {
            // Reads key keyStr of section Section from the INI file, decrypts it with
            // DESEncode.DesDecrypt and converts the result to int in offset. Returns false when
            // the value is empty or when decryption or conversion throws, and offset then stays 0.
            bool result = true;
            offset = 0;
            if (System.IO.File.Exists(filePath))
            {
                StringBuilder str = new StringBuilder(255);
                // The buffer holds 255 characters including the terminator, so longer values come
                // back cut short; the null default makes a missing key read as an empty string.
                iTunesAPI.GetPrivateProfileString(Section, keyStr, null, str, 255, filePath);
                string strOffset = str.ToString();
                try
                {
                    if (!string.IsNullOrEmpty(strOffset))
                    {
                        offset = Convert.ToInt32(DESEncode.DesDecrypt(strOffset));
                    }
                    else
                    {
                        result = false;
                    }
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Shared static string, starting empty, that any caller can read or change.
        /// </summary>
        public static string Extension = "";
        /// <summary>
        /// One instance for the life of the class, so every ID comes from a single sequence.
        /// </summary>
        private static readonly Random randomIdSource = new Random();
        /// <summary>
        /// Returns an eight-digit numeric string: the first eight digits of a random non-negative
        /// int, or that int padded with leading zeros. Different draws can give the same ID, so the
        /// result is not unique.
        /// </summary>
        public static string GenerateRandomID()
        {
            string key = "";
            // Random.Next returns a value from 0 to int.MaxValue, so it can have anywhere from 1
            // to 10 digits. One shared generator is used for every call.
            lock (randomIdSource)
            {
                // Random is not safe for concurrent use, so draws are taken one at a time under
                // the lock.
                key = randomIdSource.Next().ToString();
            }
            // Ensure we have eight digits
            if (key.Length > 8)
            {
                // Keeps the leading digits, e.g. 1234567890 becomes "12345678", and 123456789
                // gives the same ID.
                key = key.Substring(0, 8);
            }
            else
            {
                // Pads with zeros on the left, e.g. 4321 becomes "00004321" and 0 becomes
                // "00000000".
                key = string.Format("{0:D8}", Convert.ToInt32(key));
            }
            return key;
        }
    }

}
