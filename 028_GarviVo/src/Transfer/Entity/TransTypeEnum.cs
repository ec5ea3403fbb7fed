namespace GarviVo.Transfer.Entity
{
    /// <summary>
    /// What FileExportWorker copies to the computer: device media, app archives, or files of the
    /// iTunes library.
    /// </summary>
    public enum TransTypeEnum
    {
        ExportMedia,
        ExportApp,
        ExportiTunes
    }
}
