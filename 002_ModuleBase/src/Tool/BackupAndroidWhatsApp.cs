/*
 * Runs a WhatsApp backup from a USB-connected Android phone and turns the backup service's
 * callbacks into dialogs, tracking calls and events for the calling view model. Each constructor
 * creates a BackupWhatsAppFromUSB for the serial number and backup folder and subscribes to its
 * callbacks. The three-argument form also stores an event label, and tracking actions are
 * submitted only when that label is non-empty. Backup runs the service, then on success cleans up
 * and writes a summary plist, and on failure reinstalls the official app and removes the folder.
 */
using Module.Base.Utilities;
using Module.Base.ViewModel;
using Project.Enums.Control;
using Project.Enums.Control.ConfirmWindow;
using Service.Android.Connection;
using System;
using System.Collections.Generic;
using System.IO;
using calriVio.Service.WhatsApp.Backup;
using Resource.Utilities;
using Utilities.FileOperation;
using Utilities.Plist;
using Utilities.WPF.UI;
using System.Windows.Controls;
using Prism.Commands;

namespace Module.Base.Tool
{
    public class BackupAndroidWhatsApp : ViewModelBase
    {
        private string _serialNumber;
        private string _backupPath;

        /// <summary>
        /// Creation time of the backup folder. It is set as a side effect of GetFileSize and
        /// written to the plist's Date entry.
        /// </summary>
        private string _date;

        private string _el;

        BackupWhatsAppFromUSB _service;


        public event Action<double> BackupProgressEvent;
        public event Action<object> BackupErrorTipEvent;
        public event Action OpenSupportWindowEvent;
        public BackupAndroidWhatsApp(string serialNumber, string backupPath)
        {
            _serialNumber = serialNumber;
            _backupPath = backupPath;
            _service = new BackupWhatsAppFromUSB(serialNumber, backupPath);
            RegisterEvent();
        }

        public BackupAndroidWhatsApp(string serialNumber, string backupPath, string eventLabel)
        {
            _el = eventLabel;
            _serialNumber = serialNumber;
            _backupPath = backupPath;
            _service = new BackupWhatsAppFromUSB(serialNumber, backupPath);
            RegisterEvent();
        }
        private void RegisterEvent()
        {
            _service.BackupInputPasswordFunc += _service_BackupInputPasswordFunc;
            _service.BackupSuccessFunc += _service_BackupSuccessFunc;
            _service.RebootSystemEvent += _service_RebootSystemEvent;
            _service.ProcessCountEvent += _service_ProcessCountEvent;
            _service.ErrorEvent += _service_ErrorEvent;
            _service.GetAppIPFunc += _service_GetAppIPFunc;
            _service.InstallOldVersionEvent += _service_InstallOldVersionEvent;
            _service.OldWhatsAppPermissionFunc += _service_OldWhatsAppPermissionFunc;
            _service.AllowInstallOldVersionFunc += _service_AllowInstallOldVersionFunc;
            _service.GetUserInputBackupPasswordFunc += _service_GetUserInputBackupPasswordFunc;
            _service.PasswordErrorEvent += _service_PasswordErrorEvent;
        }

        private void _service_PasswordErrorEvent()
        {
            // Runs on the main thread because it builds a WPF TextBlock and opens a window. The
            // confirm action is tracked only when the window returns true.
            global::Utilities.ThreadInvoke.FunctionInvoke.InvokeByMainThread(() =>
            {
                // The resource text holds a '{0}' placeholder. It is filled with the same fixed
                // string that _service_GetUserInputBackupPasswordFunc returns, drawn in the
                // highlight brush, so the two must stay in step.
                TextBlock tipString = UITool.CreateColorTextBlock(GetResourceValue("WhatsApp_Backup_PasswordError_Tip"), GetBrushValue("Brush_Foreground_Normal"), GetBrushValue("Brush_Foreground_HightLight"), "{0}", "1234");
                if (!string.IsNullOrEmpty(_el))
                {
                    Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_Password_Error_Show_1, "From:" + _el);
                }
                bool? result= OpenConfirmationWindow(tipString,ConfirmWindowButtonType.OK);
                if (!string.IsNullOrEmpty(_el) && result == true)
                {
                    Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_Password_Error_Confirm_1, "From:" + _el);
                }
            });
        }

        /// <summary>
        /// The service asks for the backup password through this callback and always receives this
        /// fixed string.
        /// </summary>
        private string _service_GetUserInputBackupPasswordFunc()
        {
            return "1234";
        }

        private bool _service_AllowInstallOldVersionFunc()
        {
            if (!string.IsNullOrEmpty(_el))
            {
                Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_InstallOldVersion_1, "From:" + _el);
                AddDialogWindowParameter(Project.Enums.Control.DialogWindowParameter.IsLastestedWhatsApp, _el);
            }
            // Opens the install dialog modally and returns its result to the service as the answer
            // to whether the older app version may be installed.
            return OpenDialogWindow(DialogWindowName.WhatsApp_InstallWhatsApp,"", true);
        }

        private bool _service_OldWhatsAppPermissionFunc()
        {
            if (!string.IsNullOrEmpty(_el))
            {
                Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_RunOldVersionPermission_1, "From:" + _el);
            }
            return OpenDialogWindow(DialogWindowName.WhatsApp_InstallWhatsAppPermission,"", true);
        }

        private void _service_InstallOldVersionEvent()
        {
            
        }

        
        private string _service_GetAppIPFunc()
        {
            // Returns null when no Android connection with this serial number is found.
            var device = AndroidConnect.Instance.GetDeviceBySerialNumber(_serialNumber);
            return device?.IP;
        }

        private void _service_ErrorEvent(int obj)
        {
            // The error code selects the message resource, so code 3 reads
            // 'WhatsApp_Error_Message_3'. Code 7 instead gets a TextBlock in which the 'XXXX'
            // placeholder becomes a clickable help link that raises OpenSupportWindowEvent. That
            // TextBlock is centred and at most 300 wide.
            object tipString = ResourceManager.GetResourceValue("WhatsApp_Error_Message_" + obj);
            if(obj == 7)
            {
                TextBlock tipString1 = UITool.CreateClickTextBlock(ResourceManager.GetResourceValue("WhatsApp_Error_Message_" + obj), 
                    ResourceManager.GetBrushValue("Brush_Foreground_Explian"), 
                    "XXXX",
                    ResourceManager.GetResourceValue("ByPassMDM_ResetDevice_Help"),
                    new DelegateCommand(OnOpenHelp),
                    "StyleFontButton");
                tipString1.TextAlignment = System.Windows.TextAlignment.Center;
                tipString1.MaxWidth = 300;
                tipString = tipString1;
            }
            BackupErrorTipEvent?.Invoke(tipString);
        }

        private void OnOpenHelp()
        {
            OpenSupportWindowEvent?.Invoke();
        }

        private void _service_ProcessCountEvent(double arg1, int arg2, int arg3)
        {
            // Only the first value is forwarded; the two integer arguments are dropped.
            BackupProgressEvent?.Invoke(arg1);
        }

        private bool _service_RebootSystemEvent()
        {
            string tipString = GetResourceValue("PromptWindow_RequestRebootDevice");
            // The user's choice in the OK/Cancel window is returned to the service as its answer
            // to the reboot request.
            return OpenConfirmationWindow(tipString, ConfirmWindowButtonType.OKCancel);
        }

        private void _service_BackupSuccessFunc()
        {
            DialogWindowTool.Instance.CloseDialogWindow(DialogWindowName.WhatsApp_Loading);
        }

        private bool _service_BackupInputPasswordFunc(bool obj)
        {
            // When the service passes false, the backup tip dialog is shown modally first and its
            // result is ignored. In both cases the loading dialog is then opened without blocking,
            // and the method always returns true.
            if (!obj)
            {
                if (!string.IsNullOrEmpty(_el))
                {
                    Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_EnterPassword_1, "From:" + _el);
                }
                OpenDialogWindow(DialogWindowName.BackUpTipView,"", true);
            }
            if (!string.IsNullOrEmpty(_el))
            {
                Core.Tracing.TracingUserAction.Instance.SubmitAction(Core.Tracing.Enum.EventCategory.App, Core.Tracing.Enum.EventAction.WhatsApp_Backup_BackingUp_1, "From:" + _el);
           
            }
            OpenDialogWindow(DialogWindowName.WhatsApp_Loading, null, false);
            return true;
        }
        public bool OpenDialogWindow(DialogWindowName windowName,string guid ="",bool IsShowDialog=true)
        {
            // A null or empty guid becomes the window name's text, so the loading dialog opened
            // with null gets 'WhatsApp_Loading' as its guid. The call blocks on the task's Result
            // until the dialog tool completes it.
            if(string.IsNullOrEmpty(guid))
            {
                guid = windowName.ToString();
            }
            return Module.Base.Utilities.DialogWindowTool.Instance.OpenDialogWindow(windowName, null, guid, IsShowDialog).Result;
        }


        public bool Backup(bool isReinstallOfficicalApp = true)
        {
            // On success the .tar files are removed before the plist is written, so they are not
            // counted in its Size. On failure the official app is reinstalled and deletion of the
            // backup folder is started without waiting for it.
            bool result = _service.Backup(isReinstallOfficicalApp);
            if (result == true)
            {
                DeleteFiles();
                CreateBackupPlist();
                return result;
            }
            else
            {
                InstallOfficialApk();
                DirectoryTool.DeleteFolderAsync(_backupPath);
            }
            return result;
        }

        public void InstallOfficialApk()
        {
            _service.InstallOfficalWhatsApp();
        }

        public void Stop()
        {
            _service.Stop();
        }

        public void CreateBackupPlist()
        {
            // Writes nothing when the service returns no account list. The size is computed before
            // the dictionary is filled because GetFileSize is what sets _date. BackupName is the
            // first account entry, and the plist is written in binary form as BackupPlist.plist in
            // the backup folder.
            if (_service.GetWhatsAppAccount() != null)
            {
                List<string> account = _service.GetWhatsAppAccount();
                string size = global::Utilities.UnitConversion.UnitTool.GetFileSizeString(GetFileSize(_backupPath), 2);
                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("BackupName", $"{account[0]}");
                dic.Add("Date", _date);
                dic.Add("Size", size);
                var backupPListFile = System.IO.Path.Combine(_backupPath, "BackupPlist.plist");
                PListReadWrite.writeBinary(dic, backupPListFile);
            }
        }

        public long GetFileSize(string path)
        {
            long result = 0;
            // The date comes from the creation time of _backupPath, not of path, formatted
            // month/day/year with a 24-hour clock.
            DirectoryInfo dir1 = new DirectoryInfo(_backupPath);
            _date = dir1.CreationTime.ToString("MM/dd/yyyy HH:mm:ss");
            foreach (string file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                // Names ending in '.' are skipped and .nomedia files are deleted rather than
                // counted. A file whose length cannot be read is logged as a warning and left out
                // of the total.
                if (!file.EndsWith("."))
                {
                    if (file.EndsWith(".nomedia"))
                        FileTool.DeleteFile(file);
                    else
                    {
                        try
                        {
                            result += new FileInfo(file).Length;
                        }
                        catch (Exception ex)
                        {
                            WriteWarning("get file size ex: " + ex.Message);
                        }
                    }
                }
            }

            return result;
        }

        private void DeleteFiles()
        {
            DirectoryInfo dir1 = new DirectoryInfo(_backupPath);
            foreach (FileInfo file1 in dir1.GetFiles())
            {
                // Only top-level files with exactly the '.tar' extension are deleted; subfolders
                // are not searched.
                if (file1.Extension.Equals(".tar"))
                {
                    FileTool.DeleteFile(file1.FullName);
                }
            }
        }
    }
}
