using Project.DB.DataAccessBase.Database;
using Project.DB.WhatsApp.AndroidEntity;

namespace Project.DB.WhatsApp
{
    /// <summary>
    /// Writes the Android phone's WhatsApp message store (msgstore.db) in its layout before 2022,
    /// where messages and their receipts stand in the messages and receipts tables. Each insert
    /// returns the new row's _id, which the database gives.
    /// </summary>
    public class AndroidWhatsAppDb : DbContext
    {
        public AndroidWhatsAppDb(string dbPath) : base(dbPath, true)
        {
        }

        /// <summary>
        /// Also sets the jid's _id to the new row's.
        /// </summary>
        public int InsertJid(jid jid)
        {
            jid._id = Db.Insertable(jid).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
            return jid._id;
        }

        public int InsertChat(chat chat)
        {
            return Db.Insertable(chat).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertMessage(messages message)
        {
            return Db.Insertable(message).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertReceipt(receipts receipt)
        {
            return Db.Insertable(receipt).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        public int InsertMessageMedia(message_media media)
        {
            return Db.Insertable(media).ExecuteCommand();
        }

        public int InsertCall(call_log call)
        {
            return Db.Insertable(call).IgnoreColumns(i => i._id).ExecuteReturnIdentity();
        }

        /// <summary>
        /// Makes messageId the chat's last (and shown) message.
        /// </summary>
        public int UpdateChatList(int chatId, int messageId)
        {
            return Db.Updateable<chat>().SetColumns(i => new chat()
            {
                last_message_row_id = messageId,
                display_message_row_id = messageId,
            }).Where(i => i._id == chatId).ExecuteCommand();
        }
    }
}
