namespace Project.DB.WhatsApp.Model
{
    /// <summary>
    /// The media of a ChatSessionMessageModel: caption, length in seconds, path on the phone,
    /// the copies (and thumbnail) on this computer and, for contacts, the card's name.
    /// </summary>
    public class ChatSessionMediaModel
    {
        public string AttachRemark { get; set; }

        public int Duration { get; set; }

        public string AttachDevicePath { get; set; }

        public string AttachLocalPath { get; set; }

        public string AttachLocalThumbPath { get; set; }

        public string AttachVcardName { get; set; }
    }
}
