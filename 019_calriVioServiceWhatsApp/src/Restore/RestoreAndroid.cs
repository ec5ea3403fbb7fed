/*
 * Uploads a PC backup folder to a device and restarts the app there. The constructor only stores
 * the endpoint, device serial, backup root and media list. Restore sends msgstore.db from the
 * root, then each media item, through one HttpRestore, and finally stops and starts the app
 * through AdbHelper by serial. UploadProgress reports 30 after the database and spreads the other
 * 70 evenly over the media items.
 */
using System;
using System.IO;
using Core.AndroidSupport.Communicate;
using System.Collections.Generic;
using Core.AndroidSupport.Communicate.Restore;
using Core.AndroidSupport.AdbTool;
using Project.DB.WhatsApp.Model;
using System.Diagnostics;

namespace calriVio.Service.WhatsApp.Restore
{
    /// <summary>
    /// android恢复
    /// </summary>
    [Obsolete]
    public class RestoreAndroid
    {
        private string _targetPath;
        private string _ipAndPort;
        private string _serialNumber;
        private List<WAMedia> _waMedias;

        public event Action<double, string> UploadProgress;

        public RestoreAndroid(string ipAndPort,string serialNumber, string targetPath, List<WAMedia> wAMedias)
        {
            _ipAndPort = ipAndPort;
            _serialNumber = serialNumber;
            _targetPath = targetPath;
            _waMedias = wAMedias;
        }

        public bool Restore()
        {
            string dbPath = Path.Combine(_targetPath, "msgstore.db");
            if (new FileInfo(dbPath).Exists)
            {
                HttpRestore hr = new HttpRestore(_ipAndPort, true);
                // Media and the app restart happen only after the database upload succeeds; if it
                // fails the method returns false.
                if (hr.UploadFile("", File.OpenRead(dbPath), "/data/data/com.fwhatsapp/databases/msgstore.db"))
                {
                    if (UploadProgress != null) UploadProgress(30, "msgstore.db");
                    double count = 0;
                    // With no media list only the database goes up; the app is still restarted.
                    if (_waMedias == null) _waMedias = new List<WAMedia>();
                    foreach (var item in _waMedias)
                    {
                        count++;
                        // count is a double, so this is not integer division; with 4 items the
                        // third gives 3/4*70 = 52.5, reported as 82.5, and the last reaches 100.
                        double prog = count / _waMedias.Count * 70;
                        // A leading separator would make Path.Combine treat the path as rooted and
                        // drop _targetPath; the trimmed path is written back onto the item itself.
                        if (item.MediaLocalPath.StartsWith("\\") || item.MediaLocalPath.StartsWith("/"))
                        {
                            item.MediaLocalPath = item.MediaLocalPath.Substring(1);
                        }
                        string fileName = Path.Combine(_targetPath, item.MediaLocalPath);
                        if (new FileInfo(fileName).Exists)
                        {
                            // Remote path keeps everything from the first "Media"; without one it
                            // keeps the whole path, as a file by its name keeps its name.
                            string remotePath = item.MediaLocalPath.Substring(Math.Max(0, item.MediaLocalPath.IndexOf("Media")));
                            // The upload result is not checked, so a failed media upload does not
                            // change what the method returns.
                            hr.UploadFile("",File.OpenRead(fileName),Path.Combine("WhatsApp",remotePath));
                        }
                        else if (new FileInfo(Path.Combine(_targetPath,item.MediaName)).Exists)
                        {
                            fileName = Path.Combine(_targetPath,item.MediaName);
                            hr.UploadFile("", File.OpenRead(fileName), Path.Combine("WhatsApp", item.MediaName));
                        }
                        if (UploadProgress != null) UploadProgress(prog + 30, item.MediaLocalPath);
                    }
                }
                else return false;
            }
            else
            {
                Trace.TraceError("msgstore.db not exist,please check backup!");
                return false;
            }
            // This is reached only when the database went up; the app is stopped before it is
            // started on the device with this serial.
            AdbHelper.stopApp(_serialNumber, "com.fwhatsapp");
            AdbHelper.startApp(_serialNumber, "com.fwhatsapp", "com.whatsapp.Main");
            return true;
        }
    }
}
