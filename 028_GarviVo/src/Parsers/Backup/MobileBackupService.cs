using System;
using IPhoneConnector;

namespace GarviVo.Parsers.Backup
{
    /// <summary>
    /// Stands in for the device backup service (the mobilebackup2 protocol that streams a whole
    /// device backup): it asks the device for the service and reports it not ready when the device
    /// refuses; the backup protocol itself is not spoken, so a started backup ends in an error.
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
        /// Reports the protocol as unsupported (see the class comment) and the backup as failed.
        /// </summary>
        public void MobileBackup2(ExcuteEnum excute, string backupPath, string password, bool isFull, BackupTypeEnum backupType, bool isNewBackup)
        {
            if (!ServiceReadyStatus)
            {
                BackUpCompleteEvent?.Invoke(false);
                return;
            }
            ProgressErrorMessageEvent?.Invoke(-1, "backup protocol not supported");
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
