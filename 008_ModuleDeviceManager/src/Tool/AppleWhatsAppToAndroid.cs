/*
 * Makes a local backup of an iPhone in the cache folder and reads WhatsApp chats from it with
 * FromiOS for a transfer to Android. BackupSourceWhatsApp attaches callbacks to the Apple device
 * and calls Backup. It then decides the result from the success flag and path that the finished
 * callback stored. Each failing step reports its own result type through PublishTransferFinished.
 * No call logs are read from this source; null is returned in place of a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Module.Base.Model;
using Module.Base.Tool;
using Project.Enums.Control;

namespace Module.DeviceManager.Tool
{
	internal class AppleWhatsAppToAndroid : WhatsAppToAndroidBase
	{
		private const string appleWhatsAppDBName = "7c7fba66680ef796b916b067077cc246adacf01d";

		private bool isBuckupSuccess = false;
		private calriVio.Service.WhatsApp.Merge.FromiOS iosWhatsApp;

		public AppleWhatsAppToAndroid(Module.Base.Model.DeviceModel targetDevice) : base(targetDevice)
		{
		}

		protected override bool BackupSourceWhatsApp()
		{
			var sourceDevice = Service.Apple.AppleDeviceManager.Instance.GetAppleDevice(sourceNumber);
			if (sourceDevice == null)
			{
				PublishTransferFinished(DeviceToAndroidResultType.SourceDeviceNotExists);
				return false;
			}

			Directory.CreateDirectory(this.cachePath);
			sourceDevice.EBackupProgress = Ios_EBackupProgress;
			sourceDevice.EBackupFinished = Ios_EBackupFinished;
			// The flag and path are read right after this call returns, so the finished callback
			// must have fired during it. The callbacks are cleared afterwards so the device object
			// no longer calls into this instance.
			sourceDevice.Backup(Service.Apple.Enums.BackupDeviceType.Local,cachePath);
			sourceDevice.EBackupProgress = null;
			sourceDevice.EBackupFinished = null;
			if (!this.isBuckupSuccess)
			{
				PublishTransferFinished(DeviceToAndroidResultType.BackupSourceFailed);
				return false;
			}
			// Here sourceBackupPath is the path passed to the finished callback. A backup that
			// lacks the fixed database file under the "7c" folder is reported as having no
			// WhatsApp data.
			if (!File.Exists(Path.Combine(this.sourceBackupPath, "7c", appleWhatsAppDBName)))
			{
				PublishTransferFinished(DeviceToAndroidResultType.SourceWhatsAppNoData);
				return false;
			}
			return true;
		}
		private void Ios_EBackupProgress(double obj)
		{
			PublishTransferProgress(obj);
		}
		private void Ios_EBackupFinished(string path, bool obj)
		{
			isBuckupSuccess = obj;
			sourceBackupPath = path;
		}

		protected override List<Project.DB.WhatsApp.Model.WAChat> GetSourceWhatsAppChats()
		{
			this.iosWhatsApp = new calriVio.Service.WhatsApp.Merge.FromiOS(sourceBackupPath);
			this.iosWhatsApp.ConvertUniversalProgress += new Action<double, string>(IosWhatsApp_ConvertUniversalProgress);
			var waChats = iosWhatsApp.GetWAChats();
			this.iosWhatsApp.ConvertUniversalProgress -= new Action<double, string>(IosWhatsApp_ConvertUniversalProgress);
			return waChats;
		}

		private void IosWhatsApp_ConvertUniversalProgress(double arg1, string arg2)
		{
			PublishTransferProgress(arg1);
		}

		public override void OnCurretnThreadSkiped(Utilities.ThreadOperation.ThreadHandle handle)
		{
			this.iosWhatsApp?.Skip();
			if(this.sourceDataType == EnumWhatsAppSourceType.AppleDevice)
			{
				Service.Apple.AppleDeviceManager.Instance.GetAppleDevice(sourceNumber)?.StopBackup();
			}
		}

		protected override List<Project.DB.WhatsApp.Model.WACall> GetSourceWhatsAppCallLogs()
		{
			return null;
		}
	}
}
