using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Service.Google.Model;
using Utilities.AppTool;

namespace Service.Google.Record
{
    /// <summary>
    /// The record of the Google backups downloaded to this computer (a JSON file in the program's
    /// settings folder), so they are listed again without signing in.
    /// </summary>
    public class BackupRecordService
    {
        private readonly object _lock = new object();
        private string _recordPath;

        public static BackupRecordService Instance { get; } = new BackupRecordService();

        /// <summary>
        /// The record file; GoogleBackupRecord.json in the settings folder unless set.
        /// </summary>
        public string RecordPath
        {
            get { return _recordPath ?? (_recordPath = Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "GoogleBackupRecord.json")); }
            set { _recordPath = value; }
        }

        public List<GoogleBackupInfo> GetGoogleBackups()
        {
            lock (_lock)
            {
                if (!File.Exists(RecordPath))
                {
                    return new List<GoogleBackupInfo>();
                }
                return JsonConvert.DeserializeObject<List<GoogleBackupInfo>>(File.ReadAllText(RecordPath)) ?? new List<GoogleBackupInfo>();
            }
        }

        /// <summary>
        /// Records a downloaded backup; one without an ID gets one, and a record with the same ID
        /// is replaced.
        /// </summary>
        public void AddGoogleBackupRecord(InfoModel info)
        {
            lock (_lock)
            {
                if (string.IsNullOrEmpty(info.ID))
                {
                    info.ID = Guid.NewGuid().ToString("N");
                }
                List<InfoModel> records = new List<InfoModel>(GetGoogleBackups());
                records.RemoveAll(p => p.ID == info.ID);
                records.Add(info);
                File.WriteAllText(RecordPath, JsonConvert.SerializeObject(records));
            }
        }

        public void DeleteGoogleBackupRecord(string id)
        {
            lock (_lock)
            {
                List<GoogleBackupInfo> records = GetGoogleBackups();
                if (records.RemoveAll(p => p.ID == id) > 0)
                {
                    File.WriteAllText(RecordPath, JsonConvert.SerializeObject(records));
                }
            }
        }
    }
}
