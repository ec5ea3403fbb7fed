namespace Core.Trash.Clear.Models
{
    /// <summary>
    /// One file the phone reports in a scan: its path on the phone, its size in bytes and its kind
    /// ("1" a large file, "2" a junk file).
    /// </summary>
    public class TrashModel
    {
        public string path { get; set; }

        public long size { get; set; }

        public string fileType { get; set; }
    }
}
