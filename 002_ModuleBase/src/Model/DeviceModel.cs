/*
 * Describes one connected phone, iPhone or Android, for display, and lets a view tell listeners
 * when the user clicks it. The constructor wires CommandClick to raise ClickEvent with this
 * instance, so a list view binds the command while the owner sets ClickEvent.
 * CheckHasInstallWhatsApp looks the device up by SerialNumber: iPhones go through the Apple device
 * manager and Android devices through an adb shell command.
 */
using Service.Android.Connection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System;
using System.Text.RegularExpressions;
using Utilities;
using Service.Apple;
using Utilities.ProcessOperation;
using Prism.Commands;

namespace Module.Base.Model
{
    /// <summary>
    /// Android和IOS的通用机型数据，可以用于两端的显示
    /// </summary>
    public class DeviceModel : ModelBase
    {
        /// <summary>
        /// 用户选中机型后的事件
        /// </summary>
        public Action<DeviceModel> ClickEvent;

        /// <summary>
        /// 机型名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 机型信息，标题下方的内容
        /// </summary>
        public string DeviceInfo { get; set; }

        public bool IsiPhone { get; set; }

        /// <summary>
        /// SN号
        /// </summary>
        public string SerialNumber { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string Model { get; set; }
       
        /// <summary>
        /// 点击命令
        /// </summary>
        public ICommand CommandClick { get; } 
        

        /// <summary>
        /// 检查当前机型是否已经安装whatsapp
        /// </summary>
        /// <returns>true：已安装该应用程序。false：未安装该应用程序</returns>
        public bool CheckHasInstallWhatsApp()
        {
            // Stays false in two cases: the iPhone is no longer known to the device manager, or an
            // Android serial contains a character other than a letter, a digit, '.', '_', ':' or
            // '-'. In the second case adb is never run.
            bool result = false;
            if (IsiPhone)
            {
                var d = AppleDeviceManager.Instance.GetAppleDevice(SerialNumber);
                if (d == null)
                {
                    Trace.TraceInformation("apple device is lost while check whatsapp");
                }
                else
                {
                    result = d.CheckHasWhatsApp();
                }
            }
            else if (SerialNumber == null || Regex.IsMatch(SerialNumber, "^[A-Za-z0-9._:-]*$"))
            {
                // Lists the installed packages filtered by grep and treats any output containing
                // the package line as installed. adb.exe runs from the application's base
                // directory.
                result = ProcessTool.RunCMD($"adb.exe -s {SerialNumber} shell \"pm list packages | grep com.whatsapp\"",
                System.AppDomain.CurrentDomain.BaseDirectory).Contains("package:com.whatsapp");
            }
            return result;
        }

        public DeviceModel()
        {
            this.CommandClick=new DelegateCommand(OnClick);
        }

        private void OnClick()
        {
            ClickEvent?.Invoke(this);
        }
    }
}
