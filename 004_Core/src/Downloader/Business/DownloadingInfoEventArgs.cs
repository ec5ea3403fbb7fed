using System;

namespace Core.Downloader.Business
{
    /// <summary>
    /// Progress of one download: bytes written so far, the expected total (0 when unknown) and
    /// the percent done.
    /// </summary>
    public class DownloadingInfoEventArgs : EventArgs
    {
        public DownloadingInfoEventArgs(long currentSize, long totalSize)
        {
            CurrentSize = currentSize;
            TotalSize = totalSize;
            CurrentProgressInPercent = totalSize > 0 ? Math.Min(100.0, currentSize * 100.0 / totalSize) : 0.0;
        }

        public long CurrentSize { get; }

        public long TotalSize { get; }

        public double CurrentProgressInPercent { get; }
    }
}
