// Stands in for the deleted-record recovery (see DelDataDALBase): no record is recovered; the chats
// the pulled LINE database (naver_line) holds are read as they stand.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DB.AndroidDataBase.Model.InfomationModel;
using Project.DB.DataAccessBase.Database;

namespace DB.AndroidDataBase.AndroidDataBaseDAl
{
    /// <summary>
    /// LINE's chats with their deleted messages (LINE's database: its chat table and each chat's
    /// chat_history, created_time in ms since 1970, attachement_type a LineMsgType code).
    /// </summary>
    public class LineDBDAL : DelDataDALBase
    {
        public List<LineChatDALModel> LineChatItemList { get; private set; }

        public override void QueryDataBaseDelData()
        {
            LineChatItemList = new List<LineChatDALModel>();
            string store = DataBaseFolder == null ? null : Path.Combine(DataBaseFolder, "naver_line");
            if (!File.Exists(store))
            {
                return;
            }
            using (var db = new DbContext(store))
            {
                var messages = db.Db.Ado.GetDataTable("SELECT chat_id, content, created_time, attachement_type FROM chat_history ORDER BY created_time").Rows.Cast<DataRow>().ToList();
                foreach (DataRow chat in db.Db.Ado.GetDataTable("SELECT chat_id, chat_name FROM chat").Rows)
                {
                    var list = messages.Where(m => Equals(m["chat_id"], chat["chat_id"])).Select(m => new LineMessageModel
                    {
                        MsgText = m["content"] as string,
                        MsgDate = DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(m["created_time"])).LocalDateTime.ToString("MM-dd-yyyy HH:mm:ss"),
                        MsgType = m["attachement_type"] is DBNull ? 0 : Convert.ToInt32(m["attachement_type"])
                    }).ToList();
                    LineChatItemList.Add(new LineChatDALModel
                    {
                        ContactNames = chat["chat_name"] as string,
                        LastMsgText = list.LastOrDefault()?.MsgText,
                        MsgModelList = list
                    });
                }
            }
        }
    }
}
