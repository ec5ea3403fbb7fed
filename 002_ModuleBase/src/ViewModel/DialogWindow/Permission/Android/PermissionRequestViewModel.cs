/*
 * Shows a dialog asking the user to allow an app permission on an Android device, with an OK
 * button held back by a countdown. DialogOpened looks up the device from the parameter's device
 * number. It closes with false if no device is found. Otherwise it picks an instruction image by
 * Android major version and starts the countdown thread. The stored device number is later used by
 * ToAppInfoCommand to open the app info screen on that device.
 */
using Prism.Commands;
using Prism.Services.Dialogs;
using Project.AndroidData.Connect;
using Service.Android.Device;
using System;
using System.Threading;
using System.Windows.Media;

namespace Module.Base.ViewModel.DialogWindow.Permission.Android
{
    using Model.Parameter.Dialog.Permission;
    using Project.Enums.Control;
    using Resource.Utilities;

    public class PermissionRequestViewModel : DialogWindowBase
    {
        private ImageSource permissionImg;

        public ImageSource PermissionImg
        {
            get { return permissionImg; }
            set { SetProperty(ref permissionImg, value); }
        }

        private string oK;

        public string OK
        {
            get { return oK; }
            set { SetProperty(ref oK, value); }
        }

        private bool oKEnabled;

        public bool OKEnabled
        {
            get { return oKEnabled; }
            set
            {
                SetProperty(ref oKEnabled, value);
            }
        }

        public DelegateCommand CloseCommand { get; }
        public DelegateCommand OkCommand { get; }
        public DelegateCommand ToAppInfoCommand { get; }

        /// <summary>
        /// Default value; it is replaced in DialogOpened by the result of Version.TryParse, which
        /// may be null.
        /// </summary>
        private Version androidVersion = new Version(7, 0, 0);
        /// <summary>
        /// Overwritten with 3 by WaitFiveSeconds before it is used.
        /// </summary>
        private int waitTime = 10;
        private string _deviceNumber;

        public PermissionRequestViewModel()
        {
            this.CloseCommand = new DelegateCommand(this.OnClose);
            this.OkCommand = new DelegateCommand(this.OnOkCommand);
            this.ToAppInfoCommand = new DelegateCommand(this.OnToAppInfoCommand);
        }

        private void OnToAppInfoCommand()
        {
            AndroidDeviceTool.Instance.EnterAndroidApplicationInfo(_deviceNumber);
        }

        private void OnOkCommand()
        {
            CloseDialog(true);
        }

        private void OnClose()
        {
            CloseDialog(false);
        }

        public override void DialogOpened(IDialogParameters parameters)
        {
            var data = GetDialogParameterValue<AndroidPermissionParameter>(parameters, DialogWindowParameter.apiLevelRef);

            AdbDevice device = AndroidDeviceTool.Instance.GetDeviceFromSerialNumber(data.deviceNumber);

            // With no matching device the dialog closes at once, and no image or countdown is set.
            if (device == null) { CloseDialog(false); return; }

            _deviceNumber = data.deviceNumber;


            // Version.TryParse sets null on failure. A single number such as "7" fails because it
            // needs at least major.minor. Then androidVersion?.Major <= 6 compares null and gives
            // false, so the newer image is shown.
            Version.TryParse(device.DeviceInfo.androidVersion, out this.androidVersion);

            // Example: "6.0.1" gives Major 6 and the "_low" image; "7.1.2" gives Major 7 and the
            // other one.
            if (androidVersion?.Major <= 6)
            {
                PermissionImg = ResourceManager.GetImageSourceValue("Allow_Apk_PermissionImg_low");
            }
            else
            {
                PermissionImg = ResourceManager.GetImageSourceValue("Allow_Apk_PermissionImg");
            }

            WaitFiveSeconds();
        }

        /// <summary>
        /// Counts down from 3: the label shows 3, 2 and 1 for about one second each, then plain
        /// button text, and only then is OKEnabled set true.
        /// </summary>
        private void WaitFiveSeconds()
        {
            this.waitTime = 3;
            var btnContent = ResourceManager.GetResourceValue("Button_Ok");

            OK = $"{btnContent} ( {this.waitTime} )";
            Thread thread = new Thread(
                new ThreadStart(() =>
                {
                    // The loop works on a local copy, so waitTime keeps its starting value;
                    // do-while shows the label at least once even if waitTime is zero.
                    int tagWaitTime = this.waitTime;

                    do
                    {
                        OK = $"{btnContent} ( {tagWaitTime} )";

                        Thread.Sleep(1000);
                        tagWaitTime--;
                    }
                    while (tagWaitTime > 0);

                    OK = btnContent;
                    OKEnabled = true;
                })
            )
            {
                // A background thread does not keep the process alive if the app exits during the
                // countdown.
                IsBackground = true,
                Name = "WaitThread",
            };

            thread.Start();
        }
    }
}
