namespace ToolsHelper.GoogleTracing
{
    /// <summary>
    /// Analytics action of the media downloader.
    /// </summary>
    public enum VideoDownloadActionEnum
    {
        Download
    }
}
