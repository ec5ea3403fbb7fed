// Stands in for the partition-scan engine.
namespace Core.PartitionScan.Enum
{
    /// <summary>
    /// The kind of a file, told by its extension.
    /// </summary>
    public enum FileType
    {
        Unknown,
        Image,
        Audio,
        Video,
        Document,
        // The names the extract module's WhatsApp page uses.
        IMG = Image,
        MusicImg = Audio,
        MP4 = Video,
        // The data manager's WhatsApp backup view.
        Doc = Document
    }
}
