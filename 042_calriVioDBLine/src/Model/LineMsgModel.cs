namespace calriVio.DB.Line.Model
{
    /// <summary>
    /// One Line message: sender (0 = this phone), time (Unix seconds), text, content type and
    /// the attachment, if any. Audio keeps its length in milliseconds in ZLatitude.
    /// </summary>
    public class LineMsgModel
    {
        public long ZSender { get; set; }

        public double ZTimeStamp { get; set; }

        public string MsgText { get; set; }

        public int ZContentType { get; set; }

        public double ZLatitude { get; set; }

        public LineAttachmentModel MsgAttachment { get; set; }
    }
}
