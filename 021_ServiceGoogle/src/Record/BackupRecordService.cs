using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Service.Google.Model;
using Utilities.AppTool;

namespace Service.Google.Record
{
    /// <summary>
    /// The list of Google WhatsApp backups downloaded to this computer, kept in a JSON file
    /// (RecordPath, in the program's settings folder).
    /// </summary>
    public class BackupRecordService
    {
        private static readonly object _lock = new object();

        public static BackupRecordService Instance { get; } = new BackupRecordService();

        private string _recordPath;

        public string RecordPath
        {
            get { return _recordPath ?? (_recordPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "GoogleBackupRecord.json")); }
            set { _recordPath = value; }
        }

        public List<GoogleBackupInfo> GetGoogleBackups()
        {
            lock (_lock)
            {
                return File.Exists(RecordPath) ? JsonConvert.DeserializeObject<List<GoogleBackupInfo>>(File.ReadAllText(RecordPath)) ?? new List<GoogleBackupInfo>() : new List<GoogleBackupInfo>();
            }
        }

        /// <summary>
        /// Records a downloaded backup, in place of an earlier record of the same folder.
        /// </summary>
        public void AddGoogleBackupRecord(InfoModel info)
        {
            lock (_lock)
            {
                var record = JsonConvert.DeserializeObject<GoogleBackupInfo>(JsonConvert.SerializeObject(info));
                record.ID = string.IsNullOrEmpty(record.ID) ? System.Guid.NewGuid().ToString() : record.ID;
                info.ID = record.ID;
                List<GoogleBackupInfo> records = GetGoogleBackups().Where(p => p.BackupPath != record.BackupPath).ToList();
                records.Add(record);
                Save(records);
            }
        }

        public void DeleteGoogleBackupRecord(string id)
        {
            lock (_lock)
            {
                Save(GetGoogleBackups().Where(p => p.ID != id).ToList());
            }
        }

        private void Save(List<GoogleBackupInfo> records)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(RecordPath));
            File.WriteAllText(RecordPath, JsonConvert.SerializeObject(records, Formatting.Indented));
        }
    }
}
