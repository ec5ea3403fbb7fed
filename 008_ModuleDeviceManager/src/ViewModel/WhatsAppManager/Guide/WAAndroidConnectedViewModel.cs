/*
 * Handles the Android device-connected page of the WhatsApp restore flow. OnNavigatedTo caches the
 * shared WhatsAppManagerParameter and its BackupItem. OnCommandNext records the selected device in
 * that parameter, checks registration and asks adb whether WhatsApp is installed on the device. It
 * then navigates according to that answer, whether the run is a partial transfer (IsPart), and
 * whether the backup holds an APK file. CheckIsHasWhatsApp runs its adb command through ExecuteCmd
 * with the device prefix that OnCommandNext builds, so OnCommandNext must run first.
 */
namespace Module.DeviceManager.ViewModel.WhatsAppManager.Guide
{
    using Core.Tracing;
    using Core.Tracing.Enum;
    using calriVio.Service.WhatsApp;
    using Module.Base.Model;
    using Module.Base.Utilities;
    using Module.Base.ViewModel.CommonControl.Guide;
    using Module.DeviceManager.Model;
    using Prism.Regions;
    using Project.AndroidData.Connect;
    using Project.Enums.Control;
    using Project.Enums.Data;
    using Service.Android.Connection;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;

    public class WAAndroidConnectedViewModel : DeviceConnectedViewModel
    {
        //入口参数
        private WhatsAppManagerParameter Parameter;
        /// <summary>
        /// Package name searched for in the device's package list.
        /// </summary>
        private static readonly string WhatsAppPackage = "com.whatsapp";

        protected AdbDevice _currentDevice;
        /// <summary>
        /// Command prefix that selects one device by serial, such as adb.exe -s ABC123; built in
        /// OnCommandNext and used by CheckIsHasWhatsApp.
        /// </summary>
        private string _adbDevice;
        private BackupItem _item;

        public WAAndroidConnectedViewModel()
        {
            
        }

        public override void OnCommandNext()
        {
            // The serial passes through SafeSerialNumber before being placed in a command line
            // that cmd.exe will parse.
            _adbDevice = string.Format("adb.exe -s {0}", SafeSerialNumber(SelectedDevice.SerialNumber));
            _currentDevice = AndroidConnect.Instance.GetDeviceBySerialNumber(SelectedDevice.SerialNumber);
            Parameter.SerialNumber = SelectedDevice.SerialNumber;
            // Stores the chosen device as the target in the shared parameter for the pages that
            // follow.
            Parameter.TargetDevice = new DeviceModel { DeviceName = SelectedDevice.DeviceInfo.deviceName, SerialNumber = SelectedDevice.SerialNumber };

            // Partial transfer path: there is no confirmation dialog, and routing depends on
            // whether file data is part of TransferData.
            if (Parameter.IsPart)
            {
                if (!CheckIsRegisted(PageType.WhatsApp_Transfer_InComplete_Android_Traffic_Permission, SelectedDevice == null ? "" : SelectedDevice.SerialNumber))
                {
                    return;
                }

                var ApkPath = WhatsAppBackupNameConfig.GetApkPath(Parameter.CurrentBackupPath);
                if (CheckIsHasWhatsApp())//设备上是否有WhatsApp
                {
                    // WhatsApp is present but the transfer data has no File category, so the user
                    // sees the interrupt tips and is sent to the connect-Android page.
                    if (!Parameter.TransferData.ContainsKey(DataCategory.File))
                    {
                        OpenDialogWindow(Project.Enums.Control.DialogWindowName.Whatsapp_Restore_Interrupt_Tips, "");
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Connect_Android);
                        return;
                    }
                    else
                    {
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Android_Start);
                        return;
                    }
                }
                else  //设备上没有WhatsApp
                {
                    // WhatsApp is absent, so continuing needs the APK stored with the backup;
                    // without it the install tip is shown and the page stays.
                    if (File.Exists(ApkPath))
                    {
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Android_Start);
                        return;
                    }
                    else
                    {
                        OpenConfirmationWindow(GetResourceValue("WhatsApp_Restore_InstallTip"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.OKCancel);
                        return;
                    }
                }
            }

            // Full restore path: registration check, then a confirmation dialog naming the target
            // device and the backup.
            if (!CheckIsRegisted(PageType.WhattsApp_Restore_Steup, SelectedDevice == null ? "" : SelectedDevice.SerialNumber))
            {
                return;
            }

            TracingUserAction.Instance.SubmitAction(EventCategory.RestoreWhatsApp, EventAction.RestoreWhatsAppCheck);

            AddDialogWindowParameter(Project.Enums.Control.DialogWindowParameter.RestoreTipTargetDeviceNmae, _currentDevice.DeviceInfo.deviceName);
            // Plus signs are removed from the backup name and the creation date follows after a
            // space, so a name Chat+1 becomes Chat1 followed by its date.
            AddDialogWindowParameter(Project.Enums.Control.DialogWindowParameter.restoreTipBackDate, string.Format("{0} {1}", _item.BackupName.Replace("+",""), _item.CreateDate));
            // Only a confirmed dialog continues; a cancel is traced and nothing else happens.
            if (OpenDialogWindow(Project.Enums.Control.DialogWindowName.WhatsApp_RestoreConfirm, ""))
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.RestoreWhatsApp, EventAction.RestoreWhatsAppCheckResult, "Click:Restroe");
                var ApkPath = WhatsAppBackupNameConfig.GetApkPath(Parameter.CurrentBackupPath);
                // With WhatsApp already installed, a full restore goes to the connect-Android page
                // rather than straight to the transfer start.
                if (CheckIsHasWhatsApp())//设备上是否有WhatsApp
                {
                    RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Connect_Android);
                    return;
                }
                else  //设备上没有WhatsApp
                {
                    if (File.Exists(ApkPath))
                    {
                        RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Android_Start);
                        return;
                    }
                    else
                    {
                        OpenConfirmationWindow(GetResourceValue("WhatsApp_Restore_InstallTip"), Project.Enums.Control.ConfirmWindow.ConfirmWindowButtonType.OKCancel);
                        return;
                    }
                }
            }
            else
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.RestoreWhatsApp, EventAction.RestoreWhatsAppCheckResult, "Click:Cancel");
            }
        }

        /// <summary>
        /// Removes every character that is not an ASCII letter, digit, dot, underscore, colon or
        /// hyphen, and turns null into an empty string. For example, emulator-5554 passes
        /// unchanged, while ab c&amp;d becomes abcd.
        /// </summary>
        private static string SafeSerialNumber(string serialNumber)
        {
            return Regex.Replace(serialNumber ?? string.Empty, @"[^A-Za-z0-9._:\-]", string.Empty);
        }

        public override void OnDeviceDisconnect(AdbDevice device)
        {
            // The page switches to the not-connected page only when no device is left; losing one
            // of several devices keeps it.
            if (base.Alldevice.Count == 0)
            {
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Connect_Android_NotConnected);
            }
        }

        public override void OnGoBackEvent()
        {
            base.OnGoBackEvent();
            if (Parameter.IsPart)
            {
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Transfer_Start);
            }
            else
            {
                RequestNavigate(NavigationNames.DataManager_SwitchFunction, NavigationName.Whatsapp_Backup_Start);
            }
            
        }
        /// <summary>
        /// Must run before OnCommandNext, which relies on the Parameter and _item fields set here.
        /// </summary>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
           base.OnNavigatedTo(navigationContext);
            base.DeviceImg = base.GetImageSourceValue("IMG_AndroidConnect_Connected_Phone");
            
            _item = (base.ModuleParameter as WhatsAppManagerParameter).BackupItem;

            //入口参数
            Parameter = (WhatsAppManagerParameter)base.ModuleParameter;
        }

        /// <summary>
        /// Uses _adbDevice, which OnCommandNext sets before calling it. The grep filters the
        /// device's package list, and the Contains test is true for any listed package whose name
        /// begins with com.whatsapp.
        /// </summary>
        public bool CheckIsHasWhatsApp()
        {
            var IsHave = false;
            var Cmd = string.Format("{0} shell \"pm list packages | grep {1}\"", _adbDevice, WhatsAppPackage);
            var result = ExecuteCmd(Cmd);
            // ExecuteCmd returns adb's output and error text together, so the check scans the
            // combined text.
            if (result.Contains("package:com.whatsapp"))
            {
                IsHave = true;
            }
            return IsHave;
        }

        /// <summary>
        /// Runs the command in a hidden cmd.exe whose working directory is the application folder,
        /// so a bare adb.exe is looked up there first. Returns standard output followed by standard
        /// error.
        /// </summary>
        public static string ExecuteCmd(string cmd)
        {
            Trace.TraceInformation(cmd);

            Process proc = new Process();
            proc.StartInfo.FileName = "cmd.exe";
            proc.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();

            // The trailing &exit makes cmd.exe quit once the command finishes, so the reads below
            // reach end of stream and WaitForExit returns.
            proc.StandardInput.WriteLine(cmd + "&exit");
            proc.StandardInput.AutoFlush = true;

            // Stderr is drained in the background while stdout is read to the end.
            var errTask = proc.StandardError.ReadToEndAsync();
            string output = proc.StandardOutput.ReadToEnd();
            string error = errTask.Result;

            if (!string.IsNullOrEmpty(error))
            {
                Trace.TraceInformation(error);
            }

            // Called only after both streams have been read to the end.
            proc.WaitForExit();
            proc.Close();
            return output + error;
        }
    }
}
