using System.Diagnostics;
using System.IO;
using Core.AndroidSupport.AdbTool;

namespace Service.Android.Device.Backup
{
    /// <summary>
    /// Pulls the phone's data databases (messages, contacts, calls, calendar, LINE, WhatsApp) to
    /// this computer. They lie in the apps' private folders, so each is first copied to the shared
    /// storage as root (the su command given), then pulled with adb.
    /// </summary>
    public class BackupTool
    {
        private static readonly string[] _dataBases =
        {
            "/data/data/com.android.providers.telephony/databases/mmssms.db",
            "/data/data/com.android.providers.contacts/databases/contacts2.db",
            "/data/data/com.android.providers.contacts/databases/calllog.db",
            "/data/data/com.android.providers.calendar/databases/calendar.db",
            "/data/data/jp.naver.line.android/databases/naver_line",
            "/data/data/com.whatsapp/databases/msgstore.db",
        };

        private readonly string _serialNumber;

        public BackupTool(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// The local folder the databases were pulled into (those the phone has), or null when
        /// none arrived.
        /// </summary>
        public string GetDeviceBDStart(string suCommand)
        {
            string folder = Path.Combine(Path.GetTempPath(), "DeviceDB", (_serialNumber ?? "").Replace(":", "_"));
            Directory.CreateDirectory(folder);
            int count = 0;
            foreach (var dataBase in _dataBases)
            {
                string name = Path.GetFileName(dataBase);
                string shared = "/sdcard/" + name;
                AdbHelper.ExecuteAdb(_serialNumber, string.Format("shell \"{0} -c 'cp {1} {2}'\"", suCommand, dataBase, shared));
                if (AndroidDeviceTool.Instance.DownloadFileByADB(_serialNumber, shared, Path.Combine(folder, name), true))
                {
                    count++;
                }
            }
            Trace.TraceInformation(string.Format("pulled {0} databases of <{1}>", count, _serialNumber));
            return count > 0 ? folder : null;
        }
    }
}
