namespace Core.Trash.Clear.Models
{
    /// <summary>
    /// One running app: its package name and its resident memory in KB, as ps prints it.
    /// </summary>
    public class ProcessModel
    {
        public string PackageName { get; set; }

        public string Rss { get; set; }
    }
}
