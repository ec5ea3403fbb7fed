/*
 * Runs an Android permission check when its dialog opens, and closes the dialog with the outcome.
 * DialogOpened reads the permission parameter, calls ActivateApp for its device, then on a worker
 * thread either invokes a supplied Func<bool> or runs CheckPermission. CheckPermission turns the
 * numeric check type into a CheckPermissionType and passes OnPermissionCallBack to
 * CheckPermissionsTool, so each reported result can open a matching child dialog whose answer goes
 * back to the tool. The permissionParameter field is set in DialogOpened and read by both later
 * methods, so DialogOpened has to run first.
 */
using Module.Base.Utilities;
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Service.Android.Device;
using System.Threading;
using System.Windows;
using Utilities.ThreadInvoke;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    using System;
    using Project.Enums;
    using Project.Enums.Control;
    using Model.Parameter.Dialog.Permission;

    public class CheckPermissionViewModel : DialogWindowBase
    {
        private global::Module.Base.Model.Parameter.Dialog.Permission.AndroidPermissionParameter permissionParameter;

        public override void DialogOpened(IDialogParameters parameters)
        {
            base.DialogOpened(parameters);

            IsShowTitle = System.Windows.Visibility.Collapsed;
            CloseButtonColor = this.GetBrushValue("Brush_Foreground_White");

            // The parameter stored under apiLevelRef is read as an AndroidPermissionParameter; if
            // it is absent, ActivateApp is skipped, and CheckPermission later logs a warning.
            this.permissionParameter = GetDialogParameterValue<AndroidPermissionParameter>(parameters, DialogWindowParameter.apiLevelRef);

            if (this.permissionParameter != null)
            {
                AndroidDeviceTool.Instance.ActivateApp(permissionParameter.deviceNumber);
            }

            // A Func<bool> supplied under CheckType replaces the built-in permission check
            // completely.
            Func<bool> callback = GetDialogParameterValue<Func<bool>>(parameters, DialogWindowParameter.CheckType);

            FunctionInvoke.InvokeByThread(() =>
            {
                if (callback != null)
                {
                    // The one second pause runs on the worker thread, not the UI thread, before
                    // the supplied check is invoked.
                    Thread.Sleep(1000);

                    bool result = callback?.Invoke() ?? false;
                    CloseDialog(result);
                }
                else
                {
                    this.CheckPermission();
                }
            }, "CheckPermission", (error) =>
            {
                // The handler given for errors closes the dialog with false.
                CloseDialog(false);
            });
        }

        private void CheckPermission()
        {
            // Returning here does not call CloseDialog, so the dialog stays open after the
            // warning.
            if (this.permissionParameter == null)
            {
                base.WriteWarning("parameter is null");
                return;
            }

            // Values 0 to 6 map to check types. Any other value keeps the Normal (helper app) default.
            Service.Android.Device.Permission.CheckPermissionType checkType = Service.Android.Device.Permission.CheckPermissionType.Normal;
            switch (this.permissionParameter.checkPermissionType)
            {
                case 0:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.Normal;
                        break;
                    }
                case 1:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.MySecureSpace;
                        break;
                    }
                case 2:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.USBDebugging;
                        break;
                    }
                case 3:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.Root;
                        break;
                    }
                case 4:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.StayAwake;
                        break;
                    }
                case 5:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.Install;
                        break;
                    }
                case 6:
                    {
                        checkType = Service.Android.Device.Permission.CheckPermissionType.UnknowSource;
                        break;
                    }
            }

            // The tool's boolean result becomes the dialog result; OnPermissionCallBack is handed
            // over so the tool can ask for user steps during the check.
            bool result = Service.Android.Device.Permission.CheckPermissionsTool.Instance.CheckPermission(permissionParameter.deviceNumber, checkType, this.OnPermissionCallBack);

            CloseDialog(result);
        }

        /// <summary>
        /// Each reported result opens a modal child dialog and returns its answer. Error, and any
        /// value not listed, returns false.
        /// </summary>
        private bool OnPermissionCallBack(Service.Android.Device.Permission.PermissionResultType obj)
        {
            base.WriteInfo($"check permission callback: {obj}");

            bool result = false;
            // Child dialogs receive the same permission parameter under apiLevelRef, so they can
            // read the device number too.
            this.AddDialogWindowParameter(DialogWindowParameter.apiLevelRef, this.permissionParameter);

            switch (obj)
            {
                case Service.Android.Device.Permission.PermissionResultType.MySecureSpacePermission:
                    result = this.OpenDialogWindow(DialogWindowName.Permission_MySecureSpace_Yuan, "", true);
                    break;
                case Service.Android.Device.Permission.PermissionResultType.NPRequestNormal:
                case Service.Android.Device.Permission.PermissionResultType.InstallPermission:
                    result = this.OpenDialogWindow(DialogWindowName.Checking_Permission_Yuan, "", true);
                    break;
                case Service.Android.Device.Permission.PermissionResultType.RPRequest:
                    // The "superuser" name lets the RPRefused branch close this request dialog
                    // before it shows the refusal dialog.
                    result = this.OpenDialogWindow(DialogWindowName.Superuser_Permission_Request_Yuan, "superuser", true);
                    break;
                case Service.Android.Device.Permission.PermissionResultType.RPRefused:
                    DialogWindowTool.Instance.CloseDialogWindow("superuser");

                    result = this.OpenDialogWindow(DialogWindowName.Superuser_Permission_Refused_Yuan, "", true);
                    break;
                case Service.Android.Device.Permission.PermissionResultType.Error:
                    break;
            }
            return result;
        }

    }
}
