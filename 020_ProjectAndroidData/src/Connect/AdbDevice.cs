/*
 * Holds one USB-attached Android device as a set of connection properties and a status, with its
 * own cancellation source created when the object is built, and forwards user actions to the
 * tracing service only when allowed.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using System.Threading;

namespace Project.AndroidData.Connect
{
    public class AdbDevice : UsbDevice
    {
        public CancellationTokenSource CancellationToken { get; internal set; }

        public bool IsCanSubmitAction { get; set; }

        public string SerialNumber { get; set; }

        public object WebSocket { get; set; }

        public string IP { get; set; }

        public string SocketIP { get; set; }

        public string RootName { get; set; }

        public DeviceInfo DeviceInfo { get; set; }

        public string CleanSocketIP { get; set; }

        public DeviceStatus Status { get; set; }

        public bool IsSerialNumberEmpty
        {
            get => string.IsNullOrEmpty(SerialNumber);
        }

        public AdbDevice()
        {
            this.CancellationToken = new CancellationTokenSource();
        }

        public void OnDisconnect()
        {
            this.Status = DeviceStatus.Disconnected;
        }

        public void SubmitTracing(string action, string lable = "")
        {
            // Tracing is sent only when IsCanSubmitAction is set and SerialNumber is neither null
            // nor empty; otherwise the call does nothing.
            if (IsCanSubmitAction && !IsSerialNumberEmpty)
            {
                TracingUserAction.Instance.SubmitAction(EventCategory.Click, action, lable);
            }
        }
    }
}
