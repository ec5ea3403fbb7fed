using System;
using System.Collections.Generic;
using System.IO;
using IPhoneConnector;

namespace GarviVo.Parsers.Backup
{
    /// <summary>
    /// Stands in for the device backup service (the mobilebackup2 protocol that streams a whole
    /// device backup): it asks the device for the service and reports it not ready when the device
    /// refuses. The device-link protocol itself is not spoken: the backup is asked for and received
    /// in this build's plain message form (see the emulated iPhone's Answer), each file written
    /// under the backup folder as the device names it.
    /// </summary>
    public class MobileBackupService
    {
        private const string ServiceName = "com.apple.mobilebackup2";
        private readonly IPhone _phone;
        private IntPtr _service = IntPtr.Zero;

        public event Action<bool> ShowDialogEvent;
        public event Action<double> ProgressValueEvent;
        public event Action<int, string> ProgressErrorMessageEvent;
        public event Action<bool> BackUpCompleteEvent;

        public MobileBackupService(IPhone phone)
        {
            _phone = phone;
        }

        /// <summary>
        /// Whether the device runs the backup service for this connection.
        /// </summary>
        public bool ServiceReadyStatus { get; private set; }

        public bool BackupServiceStatus
        {
            get { return ServiceReadyStatus; }
        }

        public void StartBackupService()
        {
            ServiceReadyStatus = _phone != null && _phone.IsConnected
                && AppleMobileDeviceAPI.AMDeviceStartService(_phone.DeviceHandle, ServiceName, ref _service, IntPtr.Zero) == AppleMobileDeviceAPI.kAMDSuccess;
        }

        /// <summary>
        /// Backs the device up into backupPath and returns when it is done: progress, then
        /// completion, or an error with the device's code.
        /// </summary>
        public void MobileBackup2(ExcuteEnum excute, string backupPath, string password, bool isFull, BackupTypeEnum backupType, bool isNewBackup)
        {
            if (!ServiceReadyStatus)
            {
                BackUpCompleteEvent?.Invoke(false);
                return;
            }
            long connection = AppleMobileDeviceAPI.AMDServiceConnectionCreate(_service, IntPtr.Zero, IntPtr.Zero);
            if (!_phone.SendServiceMessage(connection, new Dictionary<string, object> { { "MessageName", "Backup" }, { "TargetIdentifier", _phone.DeviceId } }))
            {
                ProgressErrorMessageEvent?.Invoke(-1, "backup request not sent");
                return;
            }
            Dictionary<string, object> message;
            while ((message = _phone.ReceiveServiceMessage(connection) as Dictionary<string, object>) != null && Equals(message["MessageName"], "File"))
            {
                string path = Path.Combine(backupPath, message["Path"].ToString().Replace('/', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, (byte[])message["Data"]);
                ProgressValueEvent?.Invoke(Convert.ToDouble(message["Progress"]));
            }
            int code = message == null ? -1 : Convert.ToInt32(message["ErrorCode"]);
            if (code == 0)
            {
                BackUpCompleteEvent?.Invoke(true);
            }
            else
            {
                ProgressErrorMessageEvent?.Invoke(code, message == null ? "the device stopped answering" : message["ErrorDescription"] as string);
            }
        }

        public void StopBackupService()
        {
            if (_service != IntPtr.Zero)
            {
                AppleMobileDeviceAPI.AMDServiceConnectionInvalidate(_service);
                _service = IntPtr.Zero;
            }
            ServiceReadyStatus = false;
        }
    }
}
