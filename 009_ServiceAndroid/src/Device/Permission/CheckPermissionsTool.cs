using System;
using System.Diagnostics;
using Core.AndroidSupport.AdbTool;
using Core.AndroidSupport.Communicate.Permission;

namespace Service.Android.Device.Permission
{
    /// <summary>
    /// Checks that the phone grants what a job needs. When it does not, the callback is told what
    /// is missing (it shows the guide and answers true once the user has acted on the phone), and
    /// the check is made once more; the result is whether the phone grants it in the end.
    /// </summary>
    public class CheckPermissionsTool
    {
        public static CheckPermissionsTool Instance { get; } = new CheckPermissionsTool();

        public bool CheckPermission(string serialNumber, CheckPermissionType checkType, Func<PermissionResultType, bool> callback)
        {
            var device = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(serialNumber);
            if (device == null)
            {
                Trace.TraceWarning("check permission: device <" + serialNumber + "> is not connected");
                callback?.Invoke(PermissionResultType.Error);
                return false;
            }
            switch (checkType)
            {
                case CheckPermissionType.Normal:
                    // The helper app's runtime permissions (storage, contacts, messages, ...).
                    return Check(() => new HttpGrantedPermission(device.IP).CheckDevicePermisson() == 0, PermissionResultType.NPRequestNormal, callback);
                case CheckPermissionType.Root:
                    if (Check(() => AndroidDeviceTool.Instance.CheckIsRoot(serialNumber), PermissionResultType.RPRequest, callback))
                    {
                        return true;
                    }
                    callback?.Invoke(PermissionResultType.RPRefused);
                    return false;
                case CheckPermissionType.USBDebugging:
                    return AndroidDeviceTool.Instance.IsDeviceAvailable(serialNumber);
                case CheckPermissionType.StayAwake:
                    // 0 means the screen may sleep while plugged in.
                    string stayOn = AdbHelper.ExecuteAdb(serialNumber, "shell settings get global stay_on_while_plugged_in").Trim();
                    return stayOn.Length > 0 && stayOn != "0" && stayOn != "null";
                case CheckPermissionType.UnknowSource:
                    return Check(() => AdbHelper.ExecuteAdb(serialNumber, "shell settings get secure install_non_market_apps").Trim() == "1", PermissionResultType.InstallPermission, callback);
                case CheckPermissionType.Install:
                    // The phone does not tell whether installing over USB is allowed: the user is asked.
                    return callback?.Invoke(PermissionResultType.InstallPermission) ?? false;
                case CheckPermissionType.MySecureSpace:
                    // The secure folder hides its data from the helper app; the user closes it.
                    return callback?.Invoke(PermissionResultType.MySecureSpacePermission) ?? false;
                default:
                    Trace.TraceWarning("check permission: type <" + checkType + "> is not checked here");
                    return false;
            }
        }

        private static bool Check(Func<bool> isGranted, PermissionResultType missing, Func<PermissionResultType, bool> callback)
        {
            if (isGranted())
            {
                return true;
            }
            return callback != null && callback(missing) && isGranted();
        }
    }
}
