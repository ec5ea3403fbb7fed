/*
 * Reads and writes the chat tables of an iOS WhatsApp SQLite store through SqlSugar. The read
 * methods return a whole table or only the rows tied to one chat session or group. Each insert
 * method first looks for an existing row by a natural key and returns that row's Z_PK, so a
 * repeated import reuses rows instead of duplicating them; only when nothing matches does it
 * insert and let the database assign the key. The update methods fill in links that can only be
 * set once the related rows exist, such as a message's media item and a session's last message and
 * group info.
 */
using System.Collections.Generic;
using System.Linq;
using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp.Entity;
using SqlSugar;

namespace Project.DB.WhatsApp
{
    public class iOSWhatsAppDb : DbContext
    {
        public iOSWhatsAppDb(string dbPath) : base(dbPath, true)
        {

        }

        #region SELECT
        public List<ZWACHATSESSION> GetZWACHATSESSIONs()
        {
            return Db.Queryable<ZWACHATSESSION>().ToList();
        }

        public List<ZWAMEDIAITEM> GetZWAMEDIAITEMs(long? MediaitemId)
        {
            // A null id returns an empty list without touching the database.
            if (MediaitemId != null)
            {
                return Db.Queryable<ZWAMEDIAITEM>().Where(p => p.Z_PK == MediaitemId).ToList();
            }
            else
            {
                return new List<ZWAMEDIAITEM>();
            }

        }

        public List<ZWAMEDIAITEM> GetZWAMEDIAITEMs()
        {
            return Db.Queryable<ZWAMEDIAITEM>().ToList();
        }

        public List<ZWAGROUPINFO> GetZWAGROUPINFOs(long ZCHATSESSION)
        {
            return Db.Queryable<ZWAGROUPINFO>().Where(p => p.ZCHATSESSION == ZCHATSESSION).ToList();
        }

        public List<ZWAGROUPINFO> GetZWAGROUPINFOs()
        {
            return Db.Queryable<ZWAGROUPINFO>().ToList();
        }

        public List<ZWAMESSAGE> GetZWAMESSAGEs(long ZCHATSESSION)
        {
            return Db.Queryable<ZWAMESSAGE>().Where(p => p.ZCHATSESSION == ZCHATSESSION).ToList();
        }

        public List<ZWAMESSAGE> GetZWAMESSAGEs()
        {
            return Db.Queryable<ZWAMESSAGE>().ToList();
        }

        public List<ZWAGROUPMEMBER> GetZWAGROUPMEMBERs(long ZCHATSESSION)
        {
            return Db.Queryable<ZWAGROUPMEMBER>().Where(p => p.ZCHATSESSION == ZCHATSESSION).ToList();
        }

        public List<ZWAGROUPMEMBER> GetZWAGROUPMEMBERs()
        {
            return Db.Queryable<ZWAGROUPMEMBER>().ToList();
        }

        public List<ZWAGROUPMEMBERSCHANGE> GetZWAGROUPMEMBERSCHANGEs(string ZGROUPJID)
        {
            return Db.Queryable<ZWAGROUPMEMBERSCHANGE>().Where(p => p.ZGROUPJID == ZGROUPJID).ToList();
        }

        public List<ZWAGROUPMEMBERSCHANGE> GetZWAGROUPMEMBERSCHANGEs()
        {
            return Db.Queryable<ZWAGROUPMEMBERSCHANGE>().ToList();
        }
        #endregion

        #region INSERT
        public long InsertWACHATSESSION(ZWACHATSESSION wACHATSESSION)
        {
            // First returns null when nothing matches, which sends control to the insert branch; a
            // session is matched by its contact JID alone.
            var model = Db.Queryable<ZWACHATSESSION>().Where(i => i.ZCONTACTJID == wACHATSESSION.ZCONTACTJID).First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                // Z_PK is left out of the insert so SQLite assigns the next key, and
                // ExecuteReturnIdentity hands it back for use as a foreign key in later rows.
                return Db.Insertable(wACHATSESSION).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }
            
        }

        public long InsertWAGROUPMEMBER(ZWAGROUPMEMBER wAGROUPMEMBER)
        {
            // The same member JID can appear in several chat sessions, so the lookup pairs it with
            // the session key.
            var model = Db.Queryable<ZWAGROUPMEMBER>().Where(i => i.ZMEMBERJID == wAGROUPMEMBER.ZMEMBERJID && i.ZCHATSESSION == wAGROUPMEMBER.ZCHATSESSION).First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                return Db.Insertable(wAGROUPMEMBER).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }
            
        }

        public long InsertWAGROUPINFO(ZWAGROUPINFO wAGROUPINFO)
        {
            // Group info counts as a duplicate only when both the creator JID and the session
            // match.
            var model = Db.Queryable<ZWAGROUPINFO>().Where(i => i.ZCREATORJID == wAGROUPINFO.ZCREATORJID && i.ZCHATSESSION == wAGROUPINFO.ZCHATSESSION).First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                return Db.Insertable(wAGROUPINFO).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }

        }

        public long InsertWAGROUPMEMBERSCHANGE(ZWAGROUPMEMBERSCHANGE wAGROUPMEMBERSCHANGE)
        {
            // ZMEMBERJIDS is compared as one whole string, so the same members listed in a
            // different order make a new row.
            var model = Db.Queryable<ZWAGROUPMEMBERSCHANGE>().Where(i => i.ZGROUPJID == wAGROUPMEMBERSCHANGE.ZGROUPJID && i.ZMEMBERJIDS == wAGROUPMEMBERSCHANGE.ZMEMBERJIDS)
                .First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                return Db.Insertable(wAGROUPMEMBERSCHANGE).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }

        }


        public long InsertWAMESSAGE(ZWAMESSAGE wAMESSAGE)
        {
            // Messages are matched only by stanza id, so two messages that share one are stored
            // once, and the first row's key is returned for both.
            var model = Db.Queryable<ZWAMESSAGE>().Where(i => i.ZSTANZAID == wAMESSAGE.ZSTANZAID).First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                return Db.Insertable(wAMESSAGE).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }
            
        }

        public int InsertWAMEDIAITEM(ZWAMEDIAITEM wAMEDIAITEM)
        {
            // At most one media item per message is kept: an existing item with the same ZMESSAGE
            // is returned as is, even if its other fields differ.
            var model = Db.Queryable<ZWAMEDIAITEM>().Where(i => i.ZMESSAGE == wAMEDIAITEM.ZMESSAGE).First();
            if (model != null)
            {
                return model.Z_PK;
            }
            else
            {
                return Db.Insertable(wAMEDIAITEM).IgnoreColumns(i => i.Z_PK).ExecuteReturnIdentity();
            }

        }
        #endregion


        #region UPDATE
        /// <summary>
        /// Sets the message's ZMEDIAITEM link to a media item already inserted. The result is the
        /// number of rows changed, which is 0 when no message has that key.
        /// </summary>
        public int UpdateWAMESSAGE(int mediaitemZPK, long messageZPK)
        {
            return Db.Updateable<ZWAMESSAGE>().SetColumns(i => new ZWAMESSAGE()
            {
                ZMEDIAITEM = mediaitemZPK,
            }).Where(i => i.Z_PK == messageZPK).ExecuteCommand();
        }

        /// <summary>
        /// Only ZLASTMESSAGE and ZGROUPINFO are written, and other session columns are left
        /// untouched; the count of changed rows is returned.
        /// </summary>
        public int UpdateWACHATSESSION(int chatsessionZPK, int messageZPK, int groupInfoZPK)
        {
            return Db.Updateable<ZWACHATSESSION>().SetColumns(i => new ZWACHATSESSION()
            {
                ZLASTMESSAGE = messageZPK,
                ZGROUPINFO = groupInfoZPK
            }).Where(i => i.Z_PK == chatsessionZPK).ExecuteCommand();
        }
        /// <summary>
        /// Unlike the overload above, this leaves ZGROUPINFO as it is and moves only the
        /// last-message link.
        /// </summary>
        public int UpdateWACHATSESSION(int chatsessionZPK, int messageZPK)
        {
            return Db.Updateable<ZWACHATSESSION>().SetColumns(i => new ZWACHATSESSION()
            {
                ZLASTMESSAGE = messageZPK
            }).Where(i => i.Z_PK == chatsessionZPK).ExecuteCommand();
        }
        #endregion
    }
}
