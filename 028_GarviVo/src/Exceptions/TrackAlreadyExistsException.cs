/*
 * Signals a duplicate track and carries the track already present, exposed read-only through
 * ExistingTrack so a handler can reach it.
 */
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Exceptions
{
    public class TrackAlreadyExistsException : BaseSymeVexLibException
    {
        private Track _existingTrack;

        /// <summary>
        /// existingTrack is stored exactly as given, with no check.
        /// </summary>
        public TrackAlreadyExistsException(string messageId, Track existingTrack, params string[] msgParas)
            : base(messageId,msgParas)
        {
            this.Category = "This track already exists on your zenteVan";
            _existingTrack = existingTrack;
        }

        public Track ExistingTrack
        {
            get { return _existingTrack; }
        }

    }
}
