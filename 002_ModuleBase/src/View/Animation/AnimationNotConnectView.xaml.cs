using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;
using System.Windows.Controls;

namespace Module.Base.View.Animation
{
    /// <summary>
    /// Picture shown while no phone is connected. The "not connected" page hands it each step of
    /// the connection, and it shows that step below the picture.
    /// </summary>
    public partial class AnimationNotConnectView : UserControl
    {
        public AnimationNotConnectView()
        {
            InitializeComponent();
        }

        public void Connection_DeviceConnectingEvent(AdbDevice device)
        {
            ShowState($"{device?.SerialNumber}");
        }

        public void Connection_DeviceConnectingMessageEvent(ConnectMessageType messageType, AdbDevice device)
        {
            ShowState($"{messageType} {device?.SerialNumber}");
        }

        public void Connection_DeviceConnectFailedEvent(ConnectErrorModel error)
        {
            ShowState($"{error?.connectErrorType}");
        }

        public void OnDeviceConnected(AdbDevice device)
        {
            ShowState($"{device?.SerialNumber}");
        }

        public void Connection_DeviceDisconnectedEvent(AdbDevice device)
        {
            ShowState("");
        }

        private void ShowState(string text)
        {
            Dispatcher.Invoke(() => StateText.Text = text);
        }
    }
}
