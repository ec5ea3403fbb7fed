/*
 * Reads, counts, inserts, modifies and deletes device notes through one MobieSyncBase instance,
 * translating between Note objects and the plist-style lists and dictionaries exchanged over it.
 * The expected order is: assign devicePod, call OpenNoteService, run operations, then call
 * CloseNoteService. Each operation opens its own session on ServiceParameter.NoteDomain
 * (StartQuerySession for reads, InsertSession for writes) and ends it again, so sessions never
 * span calls. Outgoing records are built by PrepareNotesPlist and ConvertNoteToDictionary, and
 * incoming ones are parsed by ConvertDictionaryToNotes.
 */
using GarviVo.CommonEnum;
using GarviVo.Parsers.Information.Interface;
using GarviVo.Parsers.Information.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities.Plist;

namespace GarviVo.Parsers.Information.Service
{
    public class Service_Note : INoteBase, IServiceNote
    {
	    /// <summary>
	    /// Raised by InsertNotes once per processed note with that note's subject, after any key
	    /// remapping.
	    /// </summary>
	    public delegate void AddNoteCompleteHandler(string noteTitle);
        public event AddNoteCompleteHandler AddNoteCompleteEvent;

        /// <summary>
        /// If this is set during InsertNotes, the loop stops before the next note and clears the
        /// flag. Notes already sent stay on the device, and the method still returns true.
        /// </summary>
        public bool isSkip = false;

        /// <summary>
        /// Holds the notes dictionary from the last QueryNotes or QueryHightDBNotes call; each call
        /// replaces it.
        /// </summary>
        private Dictionary<string, object> AllNotesDict = new Dictionary<string, object>( );
        private MobieSyncBase mobieSyncInstence;

        private ZenteVan _zentevan;

        public Service_Note( )
        {
             mobieSyncInstence = new MobieSyncBase( );
        }

        /// <summary>
        /// Parses the session-start reply into AllNotesDict, then polls the device until it returns
        /// null or a reply starting with SDMessageDeviceReadyToReceiveChanges. Returns null if
        /// anything throws, after logging the error, and an empty list if the reply held no notes.
        /// </summary>
        public List<Note> QueryNotes( )
        {
            List<Note> result = null;
            try
            {
                List<object> valueList = mobieSyncInstence.StartQuerySession( ServiceParameter.NoteDomain );
                AllNotesDict = mobieSyncInstence.GetDictionaryFromReply( valueList );

                // Empty replies keep the loop going, and a null reply ends it just as the ready
                // message does. Replies inside this loop are not parsed.
                do
                {
                    valueList = mobieSyncInstence.SendMessageGetReply( mobieSyncInstence.mobieSync.SendMsg , true );
                }
                while (valueList != null && (valueList.Count <= 0 || valueList[ 0 ].ToString( ).Trim( ) != "SDMessageDeviceReadyToReceiveChanges") );

                result = ConvertDictionaryToNotes( AllNotesDict );
            }
            catch ( Exception ex )
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo( string.Format( "QueryNotes Failed!Message:{0},Stack:{1}" , ex.Message , ex.StackTrace ) );
            }
            finally
            {
                // EndSession is sent only while MobileSyncStatus is true; when the status is
                // false, no EndSession call is made.
                if ( mobieSyncInstence.mobieSync.MobileSyncStatus )
                {
                    mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );
                }
            }
            return result;
        }


        /// <summary>
        /// Performs the same read as QueryNotes, except that EndSession is called inside the try
        /// right after polling and without the MobileSyncStatus check. If anything throws before
        /// that point, no EndSession call is made here. Returns null on error.
        /// </summary>
        public List<Note> QueryHightDBNotes()
        {
            List<Note> result = null;
            try
            {
                List<object> valueList = mobieSyncInstence.StartQuerySession( ServiceParameter.NoteDomain );
                Dictionary<string , object> tempAllNotesDict = mobieSyncInstence.GetDictionaryFromReply( valueList );

               AllNotesDict = tempAllNotesDict;
                do
                {
                    valueList = mobieSyncInstence.SendMessageGetReply( mobieSyncInstence.mobieSync.SendMsg , true );
                }
                while ( valueList != null && ( valueList.Count <= 0 || valueList[ 0 ].ToString().Trim()!= "SDMessageDeviceReadyToReceiveChanges" ) );

                mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );

                result = ConvertDictionaryToNotes( AllNotesDict );
            }
            catch ( Exception ex )
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo( string.Format( "QueryHightDBNotes Failed!Message:{0},Stack:{1}" , ex.Message , ex.StackTrace ) );
            }

            return result;
        }


        /// <summary>
        /// Returns whether IsICloudOpen reports true for ServiceType.Notes; no session is opened.
        /// </summary>
        public bool CheckNoteValid()
        {
            return mobieSyncInstence.IsICloudOpen( ServiceType.Notes );
        }

        /// <summary>
        /// Sends each note as its own SDMessageProcessChanges message inside one insert session. A
        /// null or empty list returns false without opening a session. Otherwise the method returns
        /// true once the loop ends, returns false if any step throws (nothing is logged), and ends
        /// the session in finally. Each NoteKey can change twice: PrepareNotesPlist gives it a new
        /// key before sending, and the device reply may then replace that key.
        /// </summary>
        public bool InsertNotes( List<Note> notes )
        {
            if ( notes == null || notes.Count == 0 )
            {
                return false;
            }

            mobieSyncInstence.InsertSession( ServiceParameter.NoteDomain , ServiceParameter.NoteAnchor );
            bool result = false;
            try
            {
                string plist = "";
                foreach ( Note note in notes )
                {
                    if (isSkip)
                    {
                        isSkip = false;
                        break;
                    }

                    List<object> temp = PrepareNotesPlist( note , InformationOperationType.Insert );
                    // IsFilterSpecialCharacter is static, so this setting stays in force for later
                    // writeXml calls, including those in DeleteNotes, which does not set it.
                    PListReadWrite.IsFilterSpecialCharacter = false;
                    plist = PListReadWrite.writeXml( temp );
                    List<object> valueList = mobieSyncInstence.SendMessageGetReply(plist, true);

                    if (valueList != null )
                    {
	                    // The reply's last element is read as a map from the key that was sent to
	                    // the key the device stored. If it holds a non-empty entry for this note,
	                    // the note adopts the device key. An empty reply list makes Last() throw,
	                    // which ends the whole insert with false.
	                    Dictionary<string , object> lastColletion= valueList.Last() as Dictionary<string , object>;
	                    if(lastColletion!=null && lastColletion.Count>0 && lastColletion.ContainsKey(note.NoteKey))
	                    {
	                        string key = lastColletion[ note.NoteKey ] as string;

	                        if ( !string.IsNullOrEmpty( key ) )
	                        {
	                            note.NoteKey = key;
	                        }
	                    }

                    }

                    if (AddNoteCompleteEvent != null)
                    {
                        AddNoteCompleteEvent(note.Subject);
                    }
                }

                result = true;
            }
            catch
            {
                result = false;
            }
            finally
            {
                mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );
            }
            return result;
        }

        /// <summary>
        /// Converts and sends only notes.First(); the other notes in the list are not sent. Dates
        /// keep the note's own values, truncated to whole seconds. Returns true once the reply
        /// arrives, logs the error and returns false on an exception, and ends the session either
        /// way.
        /// </summary>
        public bool ModifyNotes( List<Note> notes )
        {
            if (notes == null || notes.Count == 0)
            {
                return false;
            }
            string plist = "";
            bool result = false;
            mobieSyncInstence.InsertSession( ServiceParameter.NoteDomain , ServiceParameter.NoteAnchor );
            try
            {
                List<object> valueList = PrepareNotesPlist(notes.First(), InformationOperationType.Modify);
                PListReadWrite.IsFilterSpecialCharacter = false;
                plist = PListReadWrite.writeXml(valueList);
                valueList = mobieSyncInstence.SendMessageGetReply(plist, true);
                result = true;
            }
            catch (Exception e)
            {
                result = false;
                ToolsHelper.SysLog.LogMessager.WriteInfo( "Modify note data exception:" + e.Message );
            }
            finally
            {
                mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );
            }
            return result;
        }

        /// <summary>
        /// Sends one delete message per note, in list order. The first exception stops the
        /// remaining deletes, is logged, and makes the method return false; notes deleted before it
        /// stay deleted.
        /// </summary>
        public bool DeleteNotes( List<Note> notes )
        {
            if (notes == null || notes.Count == 0)
            {
                return false;
            }


            bool result = false;
            string plist = "";
            mobieSyncInstence.InsertSession( ServiceParameter.NoteDomain , ServiceParameter.NoteAnchor );
            try
            {
                foreach ( var note in notes )
                {
                    List<object> valueList = PrepareNotesPlist(note, InformationOperationType.Delete);
                    plist = PListReadWrite.writeXml(valueList);
                    valueList = mobieSyncInstence.SendMessageGetReply(plist, true);
                }
                result = true;
            }
            catch ( Exception e )
            {
                result = false;
                ToolsHelper.SysLog.LogMessager.WriteInfo( "Delete note data exception:" + e.Message );
            }
            finally
            {
                mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );
            }
            return result;
        }


        /// <summary>
        /// Counts notes from the query session's start reply without polling. The count is the
        /// number of keys in the last Dictionary&lt;string, object&gt; found in the reply, or 0 if
        /// there is none. Exceptions are not caught here, so a throw from StartQuerySession reaches
        /// the caller.
        /// </summary>
        public int QueryNotesCount()
        {
            List<object> valueList = mobieSyncInstence.StartQuerySession( ServiceParameter.NoteDomain );
            Dictionary<string , object> tmpAllNotesDict = null;

            if ( valueList != null && valueList.Count > 0 )
            {
                foreach ( var item in valueList )
                {
                    if ( typeof( Dictionary<string , object> ).IsAssignableFrom( item.GetType( ) ) )
                    {
                        tmpAllNotesDict = ( Dictionary<string , object> )item;
                    }
                }
            }

            int result = tmpAllNotesDict != null ? tmpAllNotesDict.Count : 0;

            mobieSyncInstence.EndSession( ServiceParameter.NoteDomain );


            return result;
        }

        /// <summary>
        /// The setter also pushes the device to mobieSyncInstence, so it must be set before
        /// OpenNoteService or any session call.
        /// </summary>
        public ZenteVan devicePod
        {
            get
            {
                return _zentevan;
            }

            set
            {
                _zentevan = value;
                mobieSyncInstence.zentevan = _zentevan;
            }
        }

        /// <summary>
        /// Builds the five-element message ["SDMessageProcessChanges", NoteDomain, record, false,
        /// "___EmptyParameterString___"]. For Insert and Modify the record is the note's field
        /// dictionary keyed by NoteKey. For Delete it maps NoteKey to the placeholder string, and
        /// for none and Query it stays an empty dictionary. Insert also rewrites noteItem.NoteKey
        /// through ConvertNoteToDictionary.
        /// </summary>
        public List<Object> PrepareNotesPlist( Note noteItem , InformationOperationType operationType )
        {
            List<Object> result = new List<Object>( );
            result.Add( "SDMessageProcessChanges" );
            result.Add( ServiceParameter.NoteDomain );

            Dictionary<string , object> record = new Dictionary<string , object>( );
            switch ( operationType )
            {
                case InformationOperationType.Insert:
                    {
                        record = ConvertNoteToDictionary( noteItem , true );

                        break;
                    }

                case InformationOperationType.Modify:
                    {
                        record = ConvertNoteToDictionary( noteItem , false );

                        break;
                    }

                case InformationOperationType.Delete:
                    {
                        record[ noteItem.NoteKey ] = "___EmptyParameterString___";

                        break;
                    }

                case InformationOperationType.none:
                    {
                        break;
                    }
                case InformationOperationType.Query:
                    {
                        break;
                    }
            }

            result.Add( record );
            result.Add( false );
            result.Add( "___EmptyParameterString___" );

            return result;
        }

        /// <summary>
        /// Turns a reply dictionary (note key to field dictionary) into one Note per top-level
        /// entry, including entries whose value is not a dictionary. Only the seven known field
        /// keys overwrite the defaults, and unknown keys are ignored. A null field value becomes ""
        /// for strings and DateTime.Now for dates; a value of any other type makes the cast throw.
        /// </summary>
        public List<Note> ConvertDictionaryToNotes( Dictionary<string , object> noteDict )
        {
            List<Note> result = new List<Note>( );
            if ( noteDict == null || noteDict.Count == 0 )
            {
                return result;
            }

            foreach ( var item in noteDict )
            {
                // The constructor's random key is replaced on the next line. Its dates, author and
                // content type remain unless the record supplies those fields.
                Note tempnode = new Note( );
                tempnode.NoteKey = item.Key;

                Dictionary<string , object> recordColletion= new Dictionary<string , object>( );

                if ( item.Value != null && item.Value is Dictionary<string , object> )
                {
                    recordColletion = ( Dictionary<string , object> )item.Value;

                    if ( recordColletion != null )
                    {
                        foreach ( var key in recordColletion.Keys )
                        {
                            if ( key != null )
                            {
                                switch ( key )
                                {
                                    case "subject":
	                                {
	                                    tempnode.Subject = recordColletion[key] != null ? (string)recordColletion[key] : "";
	                                    // continue applies to the enclosing foreach and moves on
	                                    // to the next field key.
	                                    continue;
	                                }
                                    case "author":
	                                {
	                                    tempnode.Author = recordColletion[key] != null ? (string)recordColletion[key] : "";
	                                    continue;
	                                }
                                    case "content":
	                                {
	                                    tempnode.Content = recordColletion[key] != null ? (string)recordColletion[key] : "";
	                                    continue;
	                                }
                                    case "dateCreated":
	                                {
	                                    tempnode.DateCreated = recordColletion[key] != null ? (DateTime)recordColletion[key] : DateTime.Now;
	                                    continue;
	                                }
                                    case "com.apple.syncservices.RecordEntityName":
	                                {
	                                    tempnode.RecordEntityName = recordColletion[key] != null ? (string)recordColletion[key] : "";
	                                    continue;
	                                }
                                    case "dateModified":
	                                {
	                                    tempnode.DateModified = recordColletion[key] != null ? (DateTime)recordColletion[key] : DateTime.Now;
	                                    continue;
	                                }
                                    case "contentType":
	                                {
	                                    tempnode.ContentType = recordColletion[key] != null ? (string)recordColletion[key] : "";
	                                    
	                                    continue;
	                                }
                                }
                            }
                        }
                    }
                }

                result.Add( tempnode );
            }

            return result;
        }

        /// <summary>
        /// Builds a one-entry dictionary that maps the note key to its field dictionary. Subject
        /// and content are added only when non-empty, contentType whenever it is non-null (empty
        /// included), and the entity name always. On insert, both dates are the current UTC time
        /// and NoteKey is replaced on the passed note itself; on modify, the note's own dates are
        /// used. Every date is truncated to whole seconds by the format-and-parse round trip.
        /// </summary>
        public Dictionary<string , object> ConvertNoteToDictionary( Note noteItem , bool isInsert )
        {
            Dictionary<string , object> result = new Dictionary<string , object>( );
            Dictionary<string , object> plistDict = new Dictionary<string , object>( );
            // A non-empty Author adds the fixed author string, not the note's own Author value.
            if ( !string.IsNullOrEmpty( noteItem.Author ) )
            {
                plistDict.Add( "author" , "calriVio" );
            }

            plistDict.Add( "com.apple.syncservices.RecordEntityName" , "com.apple.notes.Note" );

            if ( !string.IsNullOrEmpty( noteItem.Content ) )
            {
                plistDict.Add( "content" , noteItem.Content );
            }

            if ( noteItem.ContentType != null )
            {
                plistDict.Add( "contentType" , noteItem.ContentType );
            }

            DateTime timeCreated = noteItem.DateCreated;
            if ( isInsert )
            {
                timeCreated = Convert.ToDateTime( DateTime.UtcNow.ToString( "yyyy-MM-dd HH:mm:ss" ) );
                plistDict.Add( "dateCreated" , timeCreated );
            }
            else
            {
                timeCreated = Convert.ToDateTime( noteItem.DateCreated.ToString( "yyyy-MM-dd HH:mm:ss" ) );
                plistDict.Add( "dateCreated" , timeCreated );
            }

            DateTime timeModified = noteItem.DateModified;
            if ( isInsert )
            {
                timeModified = Convert.ToDateTime( DateTime.UtcNow.ToString( "yyyy-MM-dd HH:mm:ss" ) );
                plistDict.Add( "dateModified" , timeModified );
            }
            else
            {
                timeModified = Convert.ToDateTime( noteItem.DateModified.ToString( "yyyy-MM-dd HH:mm:ss" ) );
                plistDict.Add( "dateModified" , timeModified );
            }

            if ( !string.IsNullOrEmpty( noteItem.Subject ) )
            {
                plistDict.Add( "subject" , noteItem.Subject );
            }

            // Replaces the key before it becomes the dictionary key below. If the part after the
            // last '/' contains '-' or fails to parse as an Int32, a new GUID-based key is used;
            // otherwise the key is rebuilt from that number.
            if (isInsert)
            {
                string[] keys = noteItem.NoteKey.Split('/');
                if (keys.Length > 0)
                {
                    string lastKey = keys[keys.Length - 1];
                    try
                    {
                        if (lastKey.Contains("-"))
                        {
                            noteItem.NoteKey = "Note/" + Guid.NewGuid().ToString();   
                        }
                        else
                        {
                            noteItem.NoteKey = "Note/" + (Convert.ToInt32(lastKey)).ToString() + 1.ToString();
                        }
                    }
                    catch
                    {
                        noteItem.NoteKey = "Note/" + Guid.NewGuid().ToString();
                    }
                }
            }

            result.Add( noteItem.NoteKey, plistDict );

            return result;
        }

        /// <summary>
        /// Treats d as whole seconds added to 2001-01-01 08:00 converted to local time. Appending
        /// seven zeros multiplies by 10,000,000, the number of ticks per second: d = 90 gives
        /// 900000000 ticks, which is 1 min 30 s after the start. Values beyond about 922 billion
        /// seconds overflow long and make long.Parse throw.
        /// </summary>
        public DateTime ConvertLongDateTime( long d )
        {
            DateTime start = TimeZone.CurrentTimeZone.ToLocalTime( new DateTime( 2001 , 1 , 1 , 8 , 0 , 0 ) );
            long lTime = long.Parse (d + "0000000");
            TimeSpan toNow = new TimeSpan( lTime );
            return start.Add( toNow );
        }

        /// <summary>
        /// Pushes the current device to mobieSyncInstence again before opening, so devicePod must
        /// already be set.
        /// </summary>
        public bool OpenNoteService()
        {
            mobieSyncInstence.zentevan = _zentevan;
            return mobieSyncInstence.OpenMobileSync(ServiceType.Notes );
        }

        public void CloseNoteService()
        {
            mobieSyncInstence.CloseMobileSync( );
        }

        /// <summary>
        /// Returns this service instance itself, typed as object.
        /// </summary>
        public Object getNoteObject()
        {
            return this;
        }
    }
}
