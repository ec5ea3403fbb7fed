/*
 * Keeps one WebSocket per AdbDevice, opened to the device's SocketIP, answers its handshake and
 * keep-alive codes, and turns other numeric codes into ConnectionService message events. A
 * Disconnect code closes the socket, marks the device disconnected, removes it and publishes a
 * disconnect. When the socket closes while the device is not Disconnected, it reactivates the app
 * and reopens, but only after a keep-alive has turned retries on, and only while the retry count
 * lasts. Close turns retries off before closing, so the Closed handler does not reopen.
 */
using Core.Connection.Android;
using Core.Connection.Android.Model.Args;
using Project.AndroidData.Connect;
using System;
using System.Diagnostics;
using System.Threading;
using WebSocket4Net;

namespace Core.AndroidConnect.New.Monitor
{
    /// <summary>
    /// 连接通道
    /// </summary>
    internal class ConnectionSocket
    {
        private AdbDevice _device;
        /// <summary>
        /// The handlers are attached here, before Connect is called, so no early Opened or message
        /// event is missed. The device must not be null, because SocketIP is read at once.
        /// </summary>
        public ConnectionSocket(AdbDevice device)
        {
            _device = device;
            this.webSocket = new WebSocket(device.SocketIP);

            webSocket.Opened += Websocket_Opened;
            webSocket.Error += Websocket_Error;
            webSocket.Closed += Websocket_Closed;
            webSocket.MessageReceived += Websocket_MessageReceived;
            webSocket.DataReceived += Websocket_DataReceived;
        }
        private WebSocket webSocket;

        /// <summary>
        /// A true result means only that Open did not throw; failures after that arrive through
        /// Error and Closed.
        /// </summary>
        public bool Connect()
        {
            try
            {
                webSocket.Open();
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("open web socket exception: " + ex.Message);
                webSocket.Close();
            }
            return false;
        }
        private void Websocket_DataReceived(object sender, WebSocket4Net.DataReceivedEventArgs e)
        {
        }
        private void Websocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            WebSocket sk = sender as WebSocket;
            // The message must be a decimal integer, or int.Parse throws. A number with no named
            // member still converts, but it matches no case and is ignored.
            var msgCode = (Core.AndroidConnect.New.Enums.AdWifiConnStatusCode)Enum.ToObject(typeof(Core.AndroidConnect.New.Enums.AdWifiConnStatusCode), int.Parse(e.Message));
            switch (msgCode)
            {
                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.WIFIHandshake: //socket被重置或连接
                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.ADBHandshake:
                    ConnectionService.PublishReceivedMessageEventAsync(new ArgsReceivedMessage { Device = _device, Type = MessageType.HandShake });
                    sk.Send($"1");
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.KeepAlive:
                    // Blocks the receiving thread for two seconds and replies only if the device
                    // is still Connected. Each answered keep-alive turns reconnects on and refills
                    // the count to 10.
                    System.Threading.Thread.Sleep(2000);
                    if (_device.Status != DeviceStatus.Connected)
                    {
                        return;
                    }
                    retryConnect = true;
                    retryConnectCount = 10;
                    sk.Send("1");
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.Disconnect:
                    // Turns retries off before closing, so the Closed handler this triggers does
                    // not reopen the socket.
                    retryConnect = false;
                    sk.Close();
                    _device.OnDisconnect();
                    ConnectionService.Instance.TryRemoveDevice(_device, out AdbDevice adb);
                    ConnectionService.PublishDisconnectedMessageEventAsync(new ArgsDisconnected
                    {
                        Device = _device,
                        Type = DisconnectByType.ReceivedDisconnectMessage,
                    });
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.AppFG:
                    ConnectionService.PublishReceivedMessageEventAsync(new ArgsReceivedMessage { Device = _device, Type = MessageType.AppToFroground });
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.AppBG:
                    ConnectionService.PublishReceivedMessageEventAsync(new ArgsReceivedMessage { Device = _device, Type = MessageType.AppToBackground });
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.ScreenLighten:
                    ConnectionService.PublishReceivedMessageEventAsync(new ArgsReceivedMessage { Device = _device, Type = MessageType.ScreenLighten });
                    break;

                case Core.AndroidConnect.New.Enums.AdWifiConnStatusCode.ScreenShut:
                    ConnectionService.PublishReceivedMessageEventAsync(new ArgsReceivedMessage { Device = _device, Type = MessageType.ScreenShut });
                    break;
            }
        }

        /// <summary>
        /// Retries stay off until the first answered keep-alive, which also sets the count to 10.
        /// </summary>
        private bool retryConnect = false;
        private int retryConnectCount = 3;
        /// <summary>
        /// Each reopen attempt uses up one from the count. For example, after a keep-alive, ten
        /// closes in a row with no keep-alive between them cause ten attempts, and the eleventh
        /// close is left alone. The two-second wait after ActivateApp runs on the event thread.
        /// </summary>
        private void Websocket_Closed(object sender, EventArgs e)
        {
            if (_device.Status == DeviceStatus.Disconnected)
            {
                return;
            }
            Trace.TraceWarning($"socket connection of deivce <{_device.SerialNumber}({_device.DeviceInfo?.deviceName})> is closed");
            if (retryConnect && retryConnectCount > 0)
            {
                retryConnectCount--;
                Core.Connection.Android.ConnectionService.Instance.ActivateApp(_device.SerialNumber);
                Thread.Sleep(2000);
                this.Connect();
            }
        }

        private void Websocket_Error(object sender, SuperSocket.ClientEngine.ErrorEventArgs e)
        {
            Trace.TraceInformation("socket connection error: " + e.Exception.Message);
        }

        private void Websocket_Opened(object sender, EventArgs e)
        {
            WebSocket sk = sender as WebSocket;
            sk.Send("801");
        }

        /// <summary>
        /// Clears both retry fields before closing, so the Closed event that follows does not
        /// reconnect. Any exception from Close is swallowed.
        /// </summary>
        public void Close()
        {
            try
            {
                retryConnect = false;
                retryConnectCount = 0;
                webSocket?.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
