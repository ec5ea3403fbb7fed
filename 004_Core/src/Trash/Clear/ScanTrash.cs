namespace Core.Trash.Clear
{
    /// <summary>
    /// Asks the phone for its junk files: those whose extension, or the name of a folder they lie
    /// in, is one of the given file types (as "log", "tmp", "cache").
    /// </summary>
    public class ScanTrash : ScanSocketBase
    {
        private readonly string[] _fileTypes;

        public ScanTrash(string socketIP, string[] fileTypes) : base(socketIP)
        {
            _fileTypes = fileTypes;
        }

        protected override object Request => new { scan = "trash", fileTypes = _fileTypes };
    }
}
