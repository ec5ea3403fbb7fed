/*
 * Writes the hths section: a 20-byte header, a table of absolute offsets to each track record,
 * then one TrackEntry per track. All sizes and offsets are computed in the constructor, so
 * NewITunesSD can read TotalSize before anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GarviVo.Parsers.iTunesSD.Shuffle3Gen
{
	internal class TrackListEntry : BaseDatabaseElement
	{
		private int _totalSize;
		private int _entrySize;
        private GarviVo.Parsers.iTunesDB.TrackList _tracklist;
		private int _trackcnt;
        private int _fixedSize;
        private int _trackOffsetSize;
        private byte[] _trackOffsets;
		
        ///<remarks>Total size of header and trackentries</remarks>
		public int TotalSize 
		{ 
			get { return _totalSize; }
			set { _totalSize = value; }
		}

        public TrackListEntry(GarviVo.Parsers.iTunesDB.TrackList tl)
        {
            _tracklist = tl;
            _trackcnt = _tracklist.Count;
            _trackOffsetSize = _trackcnt * 4;
            // Magic, section length, track count and two zero fields, at 4 bytes each.
            _fixedSize = 5 * 4; // size of fixed fields
            _entrySize = _fixedSize + _trackOffsetSize;
            _trackOffsets = new byte[_trackOffsetSize];
            
            // calculate track entry startoffsets
            int totalTrackEntrySize = 0x174; // track size in 3G file is fixed    
            // Records start after the 64-byte bdhs header plus this section's header and offset
            // table. For example, 2 tracks give an _entrySize of 28, offsets of 92 and 464 (0x174
            // apart), and a TotalSize of 772.
            int offsetTrackEntryStart = (4 * 16) + _entrySize;
            for (int i = 0; i < _trackcnt; i++)
            {
                BitConverter.GetBytes(offsetTrackEntryStart + (i * totalTrackEntrySize)).CopyTo(_trackOffsets, i * 4);
            }
            _totalSize = _entrySize + (_trackcnt * totalTrackEntrySize);            
        }

        internal override void Read(ZenteVan zenteVan, BinaryReader reader)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }

        internal override void Write(BinaryWriter writer)
        {
            writer.Write("hths".ToCharArray());  // HTHS magic           
            writer.Write(_entrySize); // Section length            
            writer.Write(_trackcnt); // Number of tracks
            writer.Write((int)0x00000000);
            writer.Write((int)0x00000000);
            writer.Write(_trackOffsets); // trackOffset array
            // Records must be written in the same enumeration order used for the offsets, with
            // nothing written between them.
            foreach (GarviVo.Parsers.iTunesDB.Track t in _tracklist)
            {
                TrackEntry trackEntry = new TrackEntry(t);
                trackEntry.Write(writer);
            }
        } 

        internal override int GetSectionSize()
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
	}
}
