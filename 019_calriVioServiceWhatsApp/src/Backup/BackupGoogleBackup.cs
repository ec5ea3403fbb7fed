/*
 * Copies a WhatsApp message database and its media files from a local Google backup folder into a
 * backup folder, then saves media and contact records fetched through HttpWhatsApp as JSON. Backup
 * runs the whole job. It fetches the media records, copies msgstore.db, and copies each media file
 * into a tree under Media. After each copy it reports progress, and at the end it raises
 * CompleteEvent with a success flag and the backup path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.AndroidSupport.Communicate.WhatsApp;
using Core.AndroidSupport.Communicate.WhatsApp.entity;
using Newtonsoft.Json;
using Utilities.FileOperation;

namespace calriVio.Service.WhatsApp.Backup
{
    public class BackupGoogleBackup
    {
        private string _ip;
        private string _googlePath;
        private string _backupPath;

        /// <summary>
        /// Arguments are percent (0 to 100), current step and total steps.
        /// </summary>
        public event Action<double, int, int> ProcessCountEvent;
        /// <summary>
        /// Raised once per Backup call: false if any exception occurred, otherwise true, always
        /// with the backup path.
        /// </summary>
        public event Action<bool,string> CompleteEvent;

        public BackupGoogleBackup(string ip,string googlePath, string backupPath)
        {
            _ip = ip;
            _googlePath = googlePath;
            _backupPath = backupPath;
        }

        public List<MediaData> GetWhatsAppMediaDatas()
        {
            HttpWhatsApp httpWhatsApp = new HttpWhatsApp(_ip);
            return httpWhatsApp.GetWhatsAppMediaDatas();
        }

        public List<WhatsAppContactData> GetWhatsAppContactDatas()
        {
            HttpWhatsApp httpWhatsApp = new HttpWhatsApp(_ip);
            return httpWhatsApp.GetWhatsAppContactDatas();
        }

        public void Backup()
        {
            try
            {
                //先导出媒体信息
                List<MediaData> mediaDatas = GetWhatsAppMediaDatas();

                // One step is the database copy and one step is each media record. Skipped records
                // still count, so the final progress can stay below 100.
                int totalCount = mediaDatas == null ? 1 : mediaDatas.Count + 1;
                int currentCount = 0;
                HttpWhatsApp httpWhatsApp = new HttpWhatsApp(_ip);
                //备份前先创建目录
                if (!Directory.Exists(_backupPath))
                {
                    Directory.CreateDirectory(_backupPath);
                }
                FileTool.CopyFile(Path.Combine(_googlePath, "files", "Databases", "msgstore.db"), Path.Combine(_backupPath, "msgstore.db"));
                currentCount++;
                OnTransferProcess(currentCount, totalCount);
                var mediaFold = CreateFolder(_backupPath, "Media");
                if (mediaDatas != null)
                {
                    foreach (MediaData mediaData in mediaDatas)
                    {
                        // Records without a uuid or a device path are skipped. A uuid "ab12" for
                        // chat J lands in Media/J/a/b/ab12 plus the source file's extension.
                        if (!string.IsNullOrEmpty(mediaData.mediaJobUuid) && !string.IsNullOrEmpty(mediaData.filePath))
                        {
                            //还是根据真实路径来拷贝，根据http返回路径对应电脑上路径计算
                            var path =Path.Combine(mediaFold, mediaData.key_remote_jid, mediaData.mediaJobUuid.Substring(0, 1),
                                mediaData.mediaJobUuid.Substring(1, 1));
                            var fileName = mediaData.mediaJobUuid + TryGetExtension(mediaData.filePath);
                            var targetPath = Path.Combine(path, fileName);
                            // The source is rebuilt from the device path starting at "Media/". For
                            // example, ".../WhatsApp/Media/Images/x.jpg" maps to
                            // files/Media/Images/x.jpg under the Google folder. Paths without
                            // "Media/" are skipped.
                            var mediaIndex = mediaData.filePath.IndexOf("Media/");
                            if (mediaIndex < 0)
                            {
                                continue;
                            }
                            var relativeGooglePath = mediaData.filePath.Substring(mediaIndex);
                            var sourcePath = Path.Combine(_googlePath, "files", relativeGooglePath);
                            // Rejects any target that a chat id or relative path would move
                            // outside the media folder, and any source outside the Google files
                            // folder, for instance through "..".
                            if (!IsInsideFolder(mediaFold, targetPath) || !IsInsideFolder(Path.Combine(_googlePath, "files"), sourcePath))
                            {
                                continue;
                            }
                            CreateFolder(path, "");
                            path = targetPath;
                            FileTool.CopyFile(sourcePath, path);
                            // After the local copy, the same device path is also exported through
                            // HTTP to the same target file.
                            httpWhatsApp.ExportMedia(mediaData.filePath, path);
                            currentCount++;
                            OnTransferProcess(currentCount, totalCount);
                            // The device path is kept, and filePath becomes the target with the
                            // backup folder prefix removed, so media.json points into the backup.
                            mediaData.androidToAndroidPath = mediaData.filePath;
                            mediaData.filePath = path.Replace(_backupPath, "");
                        }
                    }
                    // media.json is written only when records were fetched. contact.json is always
                    // written and holds "null" if no contacts came back.
                    SaveBak("media.json", JsonConvert.SerializeObject(mediaDatas));
                }
                List<WhatsAppContactData> conatctDatas =GetWhatsAppContactDatas();
                SaveBak("contact.json", JsonConvert.SerializeObject(conatctDatas));
            }
            catch (Exception ex)
            {
                // Any failure stops the remaining steps, and files already copied stay in place.
                Trace.TraceInformation("Backup WhatsApp data failed: " + ex.Message);
                CompleteEvent?.Invoke(false,_backupPath);
                return;
            }
            CompleteEvent?.Invoke(true, _backupPath);
        }

        private static bool IsInsideFolder(string baseFolder, string path)
        {
            // The separator is appended so that a root "C:\Media" does not match "C:\Media2\x".
            // The comparison ignores case.
            string root = Path.GetFullPath(baseFolder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void SaveBak(string name, string data)
        {
            File.WriteAllText(Path.Combine(_backupPath, name), data);
        }

        public static string TryGetExtension(string path)
        {
            // If GetExtension returns nothing or throws, the text after the last dot is used
            // instead. A dot at index 0 gives no extension, and a dot inside a directory name, as
            // in "a.b/c", gives "".
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            string extension = "";
            try
            {
                extension = Path.GetExtension(path);
            }
            catch (Exception)
            {
                extension = "";
            }
            if (string.IsNullOrEmpty(extension))
            {
                try
                {
                    int last = path.LastIndexOf(".");
                    if (last > 0)
                    {
                        extension = path.Substring(last, path.Length - last);
                        if (extension.Contains("\\") || extension.Contains("/"))
                        {
                            extension = "";
                        }
                    }
                }
                catch
                {
                    extension = "";
                }
            }
            return extension;
        }

        private void OnTransferProcess(int currentCount, int totalCOunt)
        {
            // The fraction is rounded before scaling, so step 1 of 3 gives 0.333, then 0.33, then
            // 33.
            double process = (double)currentCount / (double)totalCOunt;
            process = Math.Round(process, 2);
            process *= 100;
            ProcessCountEvent?.Invoke(process, currentCount, totalCOunt);
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        private string CreateFolder(string folder, string sub)
        {
            // An empty sub leaves folder unchanged, so calling this with "" simply ensures that
            // folder exists.
            folder = Path.Combine(folder, sub);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return folder;
        }
    }
}
