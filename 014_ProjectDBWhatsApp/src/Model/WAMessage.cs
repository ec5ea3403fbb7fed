using System;
using System.Collections.Generic;
using Project.DB.WhatsApp.AndroidEntity;
using Project.DB.WhatsApp.Entity;

namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// One message of a WAChat, with the rows it was read from.
    /// </summary>
    public class WAMessage
    {
        public long Status { get; set; }

        public bool FromMe { get; set; }

        /// <summary>
        /// The message's id on both phones (ZSTANZAID, key_id).
        /// </summary>
        public string StanzaID { get; set; }

        public long Sort { get; set; }

        public DateTime MessageDate { get; set; }

        /// <summary>
        /// MessageDate as seconds since 2001-01-01 UTC, the clock of WACall.CallDate.
        /// </summary>
        public double MessageTimeStamp => (MessageDate.ToUniversalTime() - new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;

        public DateTime ReceivedTime { get; set; }

        public DateTime SendTime { get; set; }

        public string FromAccount { get; set; }

        public string FromAccountName { get; set; }

        public string ToAccount { get; set; }

        public string MediaSectionID { get; set; }

        public string Text { get; set; }

        public int RecipientCount { get; set; }

        public Flags Flags { get; set; }

        public MessageType MessageType { get; set; }

        public WAMedia Media { get; set; }

        public WALink Link { get; set; }

        public byte[] ContactIconBytes { get; set; }

        public ZWAMESSAGE iOSData { get; set; }

        public message Android2022Data { get; set; }

        public messages AndroidData { get; set; }

        public message_location AndroidLocationData { get; set; }

        public message_media AndroidMessageMedia { get; set; }

        public receipts AndroidReceipts { get; set; }

        public message_thumbnail ThumbnailAndroidData { get; set; }

        public List<message_vcard> VCardAndroidData { get; set; }

        public List<message_poll_option> VoteAndroidData { get; set; }
    }
}
