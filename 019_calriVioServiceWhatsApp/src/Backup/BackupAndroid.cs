using System;
using System.Diagnostics;
using System.IO;
using Core.AndroidSupport.Communicate.WhatsApp;

namespace calriVio.Service.WhatsApp.Backup
{
    /// <summary>
    /// Backs up the WhatsApp message database of the phone at ip (its helper app) into savePath,
    /// laid out as a WhatsApp backup (WhatsApp\Databases\db\msgstore.db), so that chats can be
    /// merged into it and restored to the same phone.
    /// </summary>
    public class BackupAndroid
    {
        private static readonly string[] DatabasePaths = { "/databases/msgstore.db" };

        private string _ip;
        private string _savePath;

        /// <summary>
        /// Progress 0-100, files done, files in all.
        /// </summary>
        public event Action<double, int, int> ProcessCountEvent;

        /// <summary>
        /// Whether the message database arrived, and the backup folder.
        /// </summary>
        public event Action<bool, string> CompleteEvent;

        public BackupAndroid(string ip, string savePath)
        {
            _ip = ip;
            _savePath = savePath;
        }

        public void Backup()
        {
            string dbFolder = Path.Combine(_savePath, "WhatsApp", "Databases", "db");
            try
            {
                Directory.CreateDirectory(dbFolder);
                HttpWhatsApp httpWhatsApp = new HttpWhatsApp(_ip);
                for (int i = 0; i < DatabasePaths.Length; i++)
                {
                    httpWhatsApp.Export(dbFolder, DatabasePaths[i]);
                    ProcessCountEvent?.Invoke((i + 1) * 100.0 / DatabasePaths.Length, i + 1, DatabasePaths.Length);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation("Backup WhatsApp of the phone failed: " + ex.Message);
                CompleteEvent?.Invoke(false, _savePath);
                return;
            }
            bool success = File.Exists(Path.Combine(dbFolder, "msgstore.db"));
            if (!success)
            {
                Trace.TraceInformation("Backup WhatsApp of the phone failed: msgstore.db did not arrive");
            }
            CompleteEvent?.Invoke(success, _savePath);
        }
    }
}
