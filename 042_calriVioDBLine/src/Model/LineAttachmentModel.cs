namespace calriVio.DB.Line.Model
{
    /// <summary>
    /// A Line message's attachment: its path on the phone and the copy on this computer.
    /// </summary>
    public class LineAttachmentModel
    {
        public string AttachPath { get; set; }

        public string AttachLocalPath { get; set; }
    }
}
