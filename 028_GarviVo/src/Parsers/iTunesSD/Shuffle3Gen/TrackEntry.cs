/*
 * Writes one fixed-size rths record for a track: timing, volume, a numeric file-type code, a
 * 256-byte path, bookmark data, track and disc numbers and the database id, padded with zero
 * fields. TrackListEntry creates one record per track and precomputes every record's offset from
 * the fixed 0x174 size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GarviVo.Parsers.iTunesDB;

namespace GarviVo.Parsers.iTunesSD.Shuffle3Gen
{
    internal class TrackEntry : BaseDatabaseElement
    {
        private int _entrySize;
        private string _fileName;
        private Track _track;

        public TrackEntry(Track track)
        {
            _track = track;
            // TrackListEntry assumes every record is 0x174 bytes when it computes offsets, so any
            // field added or resized in Write must keep that total.
            _entrySize = 0x174; // size of track for hths
            // A leading slash is prepended here, and GetSDFormatFileName later turns backslashes
            // into slashes.
            _fileName = @"/" + track.FilePath;
        }

        internal override void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        internal override void Write(BinaryWriter writer)
        {
            writer.Write("rths".ToCharArray());
            writer.Write((Int32)_entrySize);    // TrackEntry size            
            writer.Write((Int32)_track.StartTime); // Start
            // The stop value is taken from the MilliSeconds member of the track's Length.
            writer.Write((Int32)_track.Length.MilliSeconds); // Stop
            writer.Write((Int32)_track.VolumeAdjustment); // Volume normalization setting
            writer.Write(convetFiletype(_track.FileType));
            writer.Write(GetSDFormatFileName());
            writer.Write((Int32)_track.BookmarkTime); // Remember bookmark position in miliseconds
            writer.Write((byte)0x00);
            writer.Write(_track.RememberPlaybackPosition); // Bookmarkable true/false
            writer.Write((byte)0x00);
            writer.Write((byte)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((int) 0x0);
            writer.Write((int) 0x0);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((int)0x00);
            writer.Write((Int16)_track.TrackNumber);
            writer.Write((Int16)_track.DiscNumber);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write(_track.DBId);
            writer.Write((int) 0x0);
            writer.Write((int)0x0);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
            writer.Write((Int32)0x00);
        }

        internal override int GetSectionSize()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        private byte[] GetSDFormatFileName()
        {
            // For example, a FilePath of Music\a.mp3 becomes /Music/a.mp3.
            _fileName = _fileName.Replace(@"\", "/");
            // The path is null-padded to 256 bytes. Encoding.ASCII replaces non-ASCII characters
            // with '?', and a path longer than 256 bytes makes CopyTo throw ArgumentException.
            byte[] test = new byte[0x100]; // 256 bytes
            Encoding.ASCII.GetBytes(_fileName).CopyTo(test, 0);
            return test;
        }

        /// <summary>
        /// MPEG(0x00000001), AAC(0x00000002), WAV(0x0000004)
        /// </summary>
        private uint convetFiletype(string filetype)
        {
            // Matching is a case-sensitive substring test with the AAC names checked first. For
            // example, "AAC audio file" gives 2, "WAV audio file" gives 4, and anything unmatched,
            // such as "MPEG audio file", falls back to 1.
            string[] aacfile = { "AAC", "MP4", "M4A", "aac", "mp4", "m4a" };
            string[] wavfile = { "WAV", "wav" };
            uint fileTypeid = 0x01;
            foreach (string s in aacfile)
            {
                if (filetype.Contains(s))
                {
                    fileTypeid = 0x02;
                    return fileTypeid;
                }
            }
            foreach (string s in wavfile)
            {
                if (filetype.Contains(s))
                {
                    fileTypeid = 0x04;
                    return fileTypeid;
                }
            }
            return fileTypeid;
        }
    }
}
