using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using calriVio.Service.WhatsApp.Merge;
using calriVio.Service.WhatsApp.Restore;
using Core.AndroidSupport.Communicate.Restore;
using Project.DB.WhatsApp.Model;

namespace calriVio.Service.WhatsAppTransfer.Transfer
{
    /// <summary>
    /// Moves chats or calls of an Android WhatsApp backup (sourcePath) to an Android phone: they are
    /// merged into the backup just taken of that phone (targetBackupPath, the same layout), their
    /// media files are uploaded, and the merged message database is restored to the phone.
    /// </summary>
    public class WhatsAppToAndroidTransfer
    {
        private string _ipAndPort;
        private string _serialNumber;
        private string _sourcePath;
        private string _targetBackupPath;

        /// <summary>
        /// Progress 0-100 and what is being done.
        /// </summary>
        public event Action<double, string> MergeProgress;

        public WhatsAppToAndroidTransfer(string ipAndPort, string serialNumber, string sourcePath, string targetBackupPath)
        {
            _ipAndPort = ipAndPort;
            _serialNumber = serialNumber;
            _sourcePath = sourcePath;
            _targetBackupPath = targetBackupPath;
        }

        /// <summary>
        /// Moves the chats whose account is in chatAccounts.
        /// </summary>
        public bool TransWhatsappSelectChatRestore(List<string> chatAccounts)
        {
            try
            {
                var chats = new FromAndroid2022(_sourcePath).GetWAChats()
                    .Where(p => chatAccounts.Contains(p.ChatAccount)).ToList();
                if (!chats.Any())
                {
                    Trace.TraceWarning("no selected chat is in the WhatsApp backup");
                    return false;
                }
                return Merge(chats, null) && UploadMedias(chats) && Restore();
            }
            catch (Exception ex)
            {
                Trace.TraceError("WhatsApp chats to Android failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Moves the calls whose call id is a key of callIdContacts (call id, contact account);
        /// without it, the calls with the contacts in contactAccounts.
        /// </summary>
        public bool TransCallLogRestore(List<string> contactAccounts, Dictionary<string, string> callIdContacts)
        {
            try
            {
                var calls = (new FromAndroid2022(_sourcePath).GetWACalls() ?? new List<WACall>())
                    .Where(p => callIdContacts != null ? callIdContacts.ContainsKey(p.call_id ?? "") : contactAccounts.Contains(p.JidString)).ToList();
                if (!calls.Any())
                {
                    Trace.TraceWarning("no selected call is in the WhatsApp backup");
                    return false;
                }
                return Merge(null, calls) && Restore();
            }
            catch (Exception ex)
            {
                Trace.TraceError("WhatsApp calls to Android failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Merging fills progress 0-60.
        /// </summary>
        private bool Merge(List<WAChat> chats, List<WACall> calls)
        {
            var merge = new ToAndroid2023(chats, calls, _targetBackupPath);
            merge.ProgressEvent += (value, all) => MergeProgress?.Invoke(value / all * 60, "merge");
            return merge.InsertDb();
        }

        /// <summary>
        /// The chats' media files of the backup go to the phone's WhatsApp folder, at their path
        /// from "Media" on; filling progress 60-90. A file missing from the backup is left out.
        /// </summary>
        private bool UploadMedias(List<WAChat> chats)
        {
            var medias = chats.SelectMany(p => p.Messages ?? new List<WAMessage>()).Select(p => p.Media)
                .Where(p => p != null).ToList();
            var restore = new HttpRestore(_ipAndPort, true);
            double index = 0;
            foreach (var media in medias)
            {
                index++;
                string path = string.IsNullOrEmpty(media.AndroidToAndroidPath) ? media.MediaLocalPath : media.AndroidToAndroidPath;
                if (string.IsNullOrEmpty(path) || path.IndexOf("Media") < 0)
                {
                    continue;
                }
                path = path.Substring(path.IndexOf("Media"));
                string local = Path.Combine(_sourcePath, "WhatsApp", path);
                if (File.Exists(local))
                {
                    restore.UploadFile("", local, "WhatsApp/" + path.Replace('\\', '/'));
                }
                MergeProgress?.Invoke(60 + index / medias.Count * 30, path);
            }
            return true;
        }

        /// <summary>
        /// The merged message database goes back to the phone and WhatsApp restarts; progress 100.
        /// </summary>
        private bool Restore()
        {
            string dbFolder = Path.Combine(_targetBackupPath, "WhatsApp", "Databases", "db");
            var restore = new RestoreAndroid(_ipAndPort, _serialNumber, dbFolder, new List<WAMedia>());
            bool result = restore.Restore();
            MergeProgress?.Invoke(100, "msgstore.db");
            return result;
        }
    }
}
