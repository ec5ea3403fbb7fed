using Service.Google.Model;

namespace Service.Google.Record
{
    /// <summary>
    /// A WhatsApp backup of a Google account downloaded to this computer, as BackupRecordService
    /// keeps it.
    /// </summary>
    public class GoogleBackupInfo : InfoModel
    {
    }
}
