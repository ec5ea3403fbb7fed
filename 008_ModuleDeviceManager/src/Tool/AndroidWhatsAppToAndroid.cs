/*
 * Backs up WhatsApp from an Android source device into a fresh cache folder, then reads chats and
 * call logs from that backup for a transfer to the target device. BackupSourceWhatsApp sets
 * sourceBackupPath, and both reader methods open that path with FromAndroid2022, so the backup has
 * to run first. Backup progress and chat-conversion progress both go out through
 * PublishTransferProgress. The backup service is kept in a field so that a skip can stop a running
 * backup.
 */
using Module.Base.Tool;
using Prism.Commands;
using Project.Enums.Control;
using Project.Enums.Data;
using Service.Android.Device;
using Service.Apple;
using System;
using System.Collections.Generic;
using System.IO;
using calriVio.Service.WhatsApp.Merge;
namespace Module.DeviceManager.Tool
{
	internal class AndroidWhatsAppToAndroid : WhatsAppToAndroidBase
	{
		private BackupAndroidWhatsApp _service;

		public AndroidWhatsAppToAndroid(Module.Base.Model.DeviceModel targetDevice) : base(targetDevice)
		{
		}

		protected override bool BackupSourceWhatsApp()
		{
			// A GUID in the N format (32 hex digits, no hyphens) gives each run its own folder
			// under cachePath, so separate runs do not write into one folder.
			this.sourceBackupPath = Path.Combine(this.cachePath, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(this.sourceBackupPath);

            _service = new BackupAndroidWhatsApp(this.sourceNumber, this.sourceBackupPath, "WhatsApp to Device");
            _service.BackupErrorTipEvent += App_SourceBackupErrorTipEvent;
            _service.BackupProgressEvent += App_SourceBackupProgressEvent;
            _service.OpenSupportWindowEvent += App_SourceOpenSupportWindowEvent;

			return _service.Backup(true);
		}

		private void App_SourceOpenSupportWindowEvent()
		{
		}

		private void App_SourceBackupProgressEvent(double obj)
		{
			base.PublishTransferProgress(obj);
		}

		private void App_SourceBackupErrorTipEvent(object obj)
		{
		}

		protected override List<Project.DB.WhatsApp.Model.WAChat> GetSourceWhatsAppChats()
		{
			var fromAndroid2022 = new FromAndroid2022(this.sourceBackupPath);
            fromAndroid2022.ConvertUniversalProgress += From_ConvertUniversalProgress;
			var waChats = fromAndroid2022.GetWAChats();
            fromAndroid2022.ConvertUniversalProgress -= From_ConvertUniversalProgress;
			return waChats;
		}

		private void From_ConvertUniversalProgress(double arg1, string arg2)
		{
			base.PublishTransferProgress(arg1);
		}

		protected override List<Project.DB.WhatsApp.Model.WACall> GetSourceWhatsAppCallLogs()
		{
            return new FromAndroid2022(this.sourceBackupPath).GetWACalls();
		}

		public override void OnCurretnThreadSkiped(Utilities.ThreadOperation.ThreadHandle handle)
		{
			// _service stays null until a backup has started, so the call is null-conditional.
			this._service?.Stop();
		}
	}
}
