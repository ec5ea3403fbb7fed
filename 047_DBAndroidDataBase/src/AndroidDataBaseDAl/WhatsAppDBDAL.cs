// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered; the chats
// the pulled message store (msgstore.db) holds are read as they stand, through 014's reader.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DB.AndroidDataBase.Model.InfomationModel;
using Project.DB.WhatsApp;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// WhatsApp's chats with their deleted messages (WhatsApp's message store).
    /// </summary>
    public class WhatsAppDBDAL : DelDataDALBase
    {
        public List<WAChatDALModel> WAChatItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            WAChatItemList = new List<WAChatDALModel>();
            string store = DataBaseFolder == null ? null : Path.Combine(DataBaseFolder, "msgstore.db");
            if (!File.Exists(store))
            {
                return;
            }
            using (var db = new AndroidWhatsApp2022Db(store))
            {
                var users = db.GetJids().ToDictionary(p => p._id, p => p.user);
                var messages = db.GetMessage();
                foreach (var chat in db.GetChats())
                {
                    var list = messages.Where(m => m.chat_row_id == chat._id).Select(m => new WAMessageModel
                    {
                        IsFromMe = m.from_me ?? 0,
                        MsgText = m.text_data,
                        MsgDate = m.timestamp ?? 0,
                        MsgType = m.message_type ?? 0
                    }).ToList();
                    WAChatItemList.Add(new WAChatDALModel
                    {
                        ContactNames = chat.subject ?? (chat.jid_row_id != null && users.TryGetValue(chat.jid_row_id.Value, out string user) ? user : null),
                        LastMsgText = list.LastOrDefault()?.MsgText,
                        MsgModelList = list
                    });
                }
            }
        }
    }
}
