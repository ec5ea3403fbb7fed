using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Core.Google;
using Core.Google.Data.Tool.BaseTool;
using Service.Google.Enums;
using Service.Google.Model;
using Service.Google.Record;

namespace Service.Google.Service
{
    /// <summary>
    /// Reads the WhatsApp backups of a Google account (GoogleHosts.WhatsAppBackupUrl, one folder a
    /// phone number with its info.json and the backup's files) and downloads one to this computer.
    /// Failures are told through ErrorResultEvent.
    /// </summary>
    public class WhatsAppGoogleBackupClient
    {
        public event Action<WhatsAppResultCodeEnum, string> ErrorResultEvent;

        public event Action<List<InfoModel>> InfoResultEvent;

        /// <summary>
        /// Download progress, 0-100.
        /// </summary>
        public event Action<double> DownloadProgressEvent;

        /// <summary>
        /// Signs in and lists the account's backups (only PhoneNumber's when it is set).
        /// </summary>
        public void GetInfo(WhatsAppAccount account)
        {
            string token = SignIn(account);
            if (token == null) return;
            try
            {
                var infos = new List<InfoModel>();
                foreach (RemoteEntry entry in GoogleHttp.List(GoogleHosts.WhatsAppBackupUrl, token) ?? new List<RemoteEntry>())
                {
                    if (!entry.folder) continue;
                    if (!string.IsNullOrEmpty(account.PhoneNumber) && entry.name != account.PhoneNumber) continue;
                    InfoModel info = GoogleHttp.GetJson<InfoModel>(BackupUrl(entry.name) + "info.json", token) ?? new InfoModel();
                    info.name = entry.name;
                    info.GoogleAccount = account.Email;
                    info.FromCloud = true;
                    infos.Add(info);
                }
                if (!infos.Any())
                {
                    ErrorResultEvent?.Invoke(WhatsAppResultCodeEnum.NoBackup, account.Email);
                    return;
                }
                InfoResultEvent?.Invoke(infos);
            }
            catch (WebException e)
            {
                ErrorResultEvent?.Invoke(WhatsAppResultCodeEnum.NetworkError, e.Message);
            }
        }

        /// <summary>
        /// Downloads the backup info names into savePath, keeping its folders, sets
        /// info.BackupPath and records it (BackupRecordService); false (and ErrorResultEvent) when
        /// it can't.
        /// </summary>
        public bool Download(WhatsAppAccount account, InfoModel info, string savePath)
        {
            string token = SignIn(account);
            if (token == null) return false;
            try
            {
                var files = new List<string>();
                if (!ListFiles(BackupUrl(info.name), "", token, files))
                {
                    ErrorResultEvent?.Invoke(WhatsAppResultCodeEnum.NoBackup, info.name);
                    return false;
                }
                for (int i = 0; i < files.Count; i++)
                {
                    string target = Path.Combine(savePath, files[i].Replace('/', Path.DirectorySeparatorChar));
                    string url = BackupUrl(info.name) + string.Join("/", files[i].Split('/').Select(Uri.EscapeDataString));
                    if (!GoogleHttp.Download(url, token, target))
                    {
                        ErrorResultEvent?.Invoke(WhatsAppResultCodeEnum.DownloadFailed, files[i]);
                        return false;
                    }
                    DownloadProgressEvent?.Invoke((i + 1) * 100.0 / files.Count);
                }
                info.BackupPath = savePath;
                BackupRecordService.Instance.AddGoogleBackupRecord(info);
                return true;
            }
            catch (WebException e)
            {
                ErrorResultEvent?.Invoke(WhatsAppResultCodeEnum.NetworkError, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Adds the files under folderUrl (paths relative to the backup) to files; false when
        /// there is no such folder.
        /// </summary>
        private static bool ListFiles(string folderUrl, string relative, string token, List<string> files)
        {
            List<RemoteEntry> entries = GoogleHttp.List(folderUrl, token);
            if (entries == null) return false;
            foreach (RemoteEntry entry in entries)
            {
                if (entry.folder)
                {
                    ListFiles(folderUrl + Uri.EscapeDataString(entry.name) + "/", relative + entry.name + "/", token, files);
                }
                else
                {
                    files.Add(relative + entry.name);
                }
            }
            return true;
        }

        private string SignIn(WhatsAppAccount account)
        {
            Dictionary<string, string> answer = GoogleHttp.SignIn(account.Email, account.Password);
            if (answer.TryGetValue("Auth", out string token) && !string.IsNullOrEmpty(token))
            {
                return token;
            }
            answer.TryGetValue("Error", out string error);
            WhatsAppResultCodeEnum code = error == "NetworkError" ? WhatsAppResultCodeEnum.NetworkError
                : error == "NeedsBrowser" ? WhatsAppResultCodeEnum.NeedsBrowser : WhatsAppResultCodeEnum.LoginFailed;
            ErrorResultEvent?.Invoke(code, error);
            return null;
        }

        private static string BackupUrl(string name)
        {
            return GoogleHosts.WhatsAppBackupUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(name ?? "") + "/";
        }
    }
}
