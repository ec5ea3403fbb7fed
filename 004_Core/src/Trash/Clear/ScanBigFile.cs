namespace Core.Trash.Clear
{
    /// <summary>
    /// Asks the phone for its files of at least minSize bytes.
    /// </summary>
    public class ScanBigFile : ScanSocketBase
    {
        private readonly long _minSize;

        public ScanBigFile(string socketIP, long minSize) : base(socketIP)
        {
            _minSize = minSize;
        }

        protected override object Request => new { scan = "bigfile", minSize = _minSize };
    }
}
