using System;
using System.Collections.Generic;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One WhatsApp chat read from either phone: what both share, plus the rows it was read from
    /// (iOSData, or the Android* rows), which a writer to the same kind of phone copies as they are.
    /// </summary>
    public class WAChat
    {
        /// <summary>
        /// The chat's jid, e.g. "491701234567@s.whatsapp.net" or "...@g.us" for a group.
        /// </summary>
        public string ChatAccount { get; set; }

        public string ChatName { get; set; }

        public bool Archived { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime LastMsgDate { get; set; }

        public bool IsGroup => GroupInfo != null || (ChatAccount != null && ChatAccount.EndsWith("@g.us"));

        public byte[] ChatIconBytes { get; set; }

        public List<WAMessage> Messages { get; set; } = new List<WAMessage>();

        /// <summary>
        /// Number of messages in the chat.
        /// </summary>
        public int MessageCount => Messages.Count;

        /// <summary>
        /// Text of the latest message (by MessageDate); null without messages.
        /// </summary>
        public string LastMsgText
        {
            get
            {
                WAMessage last = null;
                Messages?.ForEach(p => { if (last == null || p.MessageDate >= last.MessageDate) { last = p; } });
                return last?.Text;
            }
        }

        public WAGroupInfo GroupInfo { get; set; }

        public List<WAGroupMember> GroupMembers { get; set; }

        public WAGroupMembersChange GroupMembersChange { get; set; }

        public ZWACHATSESSION iOSData { get; set; }

        public chat AndroidChat { get; set; }

        public jid AndroidJid { get; set; }

        public List<frequent> AndroidFrequent { get; set; }

        public List<frequents> AndroidFrequents { get; set; }

        public List<group_participants> AndroidGroupParticipants { get; set; }

        /// <summary>
        /// A copy with its own message list (holding the same messages).
        /// </summary>
        public WAChat Clone()
        {
            var copy = (WAChat)MemberwiseClone();
            copy.Messages = Messages == null ? new List<WAMessage>() : new List<WAMessage>(Messages);
            return copy;
        }
    }
}
