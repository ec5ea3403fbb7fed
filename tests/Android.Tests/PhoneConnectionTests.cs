using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using AndroidPhone;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;
using Core.AndroidSupport.Communicate.Calllog;
using Core.AndroidSupport.Communicate.Contact;
using Core.AndroidSupport.Communicate.Video;
using Core.AndroidSupport.Model;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using Project.AndroidData.Model;
using Service.Android.Connection;
using Tests.Shared;
using Xunit;

namespace Android.Tests
{
    /// <summary>
    /// Connects to the emulated phone the way the program does (adb through cmd.exe, install and
    /// start the helper app, forward its port, read /deviceinfo) and reads its data over HTTP.
    /// </summary>
    public class PhoneConnectionTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"));
        private readonly string _apk = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);

        public PhoneConnectionTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllLines(_apk, new[] { DeviceConfig.packageName, "1.0.0" });
            PhoneOnUsb.StartMonitor();
        }

        public void Dispose()
        {
            File.Delete(_apk);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task ConnectsAndReadsContactsCallLogAndVideos()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Test Pixel\",\"androidVersion\":\"13\",\"storageDataList\":[{\"storageKind\":\"internal\",\"totalSize\":64000000000,\"available\":1000}]}");
            File.WriteAllText(Path.Combine(_folder, "contacts.json"),
                "[{\"id\":\"7\",\"rowContactId\":\"70\",\"displayname\":{\"value\":\"Alice\"},\"phoneData\":[{\"value\":\"+1 555 0100\",\"lable\":\"mobile\"}],\"isImage\":true}," +
                "{\"id\":\"8\",\"rowContactId\":\"80\",\"displayname\":{\"value\":\"Bob\"},\"isImage\":false}]");
            Directory.CreateDirectory(Path.Combine(_folder, "contacts"));
            File.WriteAllBytes(Path.Combine(_folder, "contacts", "7.jpg"), new byte[] { 1, 2, 3, 4 });
            File.WriteAllText(Path.Combine(_folder, "calllog.json"), "[{\"id\":\"1\",\"number\":\"+1 555 0100\",\"duration\":42,\"type\":2,\"date\":1700000000000}]");
            Directory.CreateDirectory(Path.Combine(_folder, "video", "Camera"));
            var clip = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Path.Combine(_folder, "video", "Camera", "clip one.mp4"), clip);

            using (var phone = new EmulatedPhone(_folder, "EMU0001"))
            {
                phone.Start();
                var device = await PhoneOnUsb.Connect("EMU0001");
                Assert.Equal("Test Pixel", device.DeviceInfo.deviceName);
                Assert.Equal(64000000000L, device.DeviceInfo.storageDataList.Single().totalSize);
                Assert.Equal(DeviceConfig.packageName, phone.RunningPackage);

                var contacts = new HttpContact(device.IP).Query<List<HttpContactModel>>();
                Assert.Equal(new[] { "Alice", "Bob" }, contacts.Select(c => c.displayname.value));
                Assert.Equal("+1 555 0100", contacts[0].phoneData.Single().value);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, contacts[0].contactPhoto);
                Assert.Null(contacts[1].contactPhoto);

                var calls = new HttpCallLog(device.IP).Query<List<HttpCallLogModel>>();
                Assert.Equal(1700000000000L, calls.Single().Date);
                Assert.Equal(42, calls.Single().duration);

                var video = new HttpVideo(device.IP);
                Assert.Equal("Camera", video.Query<List<HttpVideoAlbumModel>>().Single().id);
                var videos = video.QueryList<List<HttpVideoModel>>("Camera", 0, 10);
                Assert.Equal(5000, videos.Single().size);
                string target = Path.Combine(_folder, "pc");
                Assert.Equal("0000", video.Export(target, videos));
                Assert.Equal(clip, File.ReadAllBytes(Path.Combine(target, "clip one.mp4")));
            }
        }

        [Fact]
        public async Task DisconnectMessageFromPhoneRemovesDevice()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Socket Pixel\"}");
            using (var phone = new EmulatedPhone(_folder, "EMU0003"))
            {
                phone.Start();
                var connected = new TaskCompletionSource<AdbDevice>();
                var disconnected = new TaskCompletionSource<AdbDevice>();
                Action<AdbDevice> onConnected = d => { if (d.SerialNumber == "EMU0003") connected.TrySetResult(d); };
                Action<AdbDevice> onDisconnected = d => { if (d.SerialNumber == "EMU0003") disconnected.TrySetResult(d); };
                AndroidConnect.Instance.DeviceConnectedEvent += onConnected;
                AndroidConnect.Instance.DeviceDisconnectedEvent += onDisconnected;
                try
                {
                    await PhoneOnUsb.PlugIn("EMU0003");
                    Assert.Same(connected.Task, await Task.WhenAny(connected.Task, Task.Delay(180000)));
                    // The program greets the app's web socket once it opens.
                    for (int i = 0; i < 300 && !phone.SocketLog.Contains("801"); i++)
                    {
                        await Task.Delay(100);
                    }
                    Assert.Contains("801", phone.SocketLog);
                    Assert.NotNull(AndroidConnect.Instance.GetDeviceBySerialNumber("EMU0003"));

                    phone.SendToPc("300");
                    Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(60000)));
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectedEvent -= onConnected;
                    AndroidConnect.Instance.DeviceDisconnectedEvent -= onDisconnected;
                }
                Assert.Null(AndroidConnect.Instance.GetDeviceBySerialNumber("EMU0003"));
            }
        }

        [Fact]
        public async Task UnauthorizedPhoneFailsAndIsNotConnected()
        {
            File.WriteAllText(Path.Combine(_folder, "deviceinfo.json"), "{\"deviceName\":\"Locked\"}");
            using (var phone = new EmulatedPhone(_folder, "EMU0002") { State = "unauthorized" })
            {
                phone.Start();
                var failures = new List<ConnectErrorType>();
                var disconnected = new TaskCompletionSource<AdbDevice>();
                Func<ConnectErrorModel, bool> onFailed = e => { lock (failures) failures.Add(e.connectErrorType); return false; };
                Action<AdbDevice> onDisconnected = d => { if (d.SerialNumber == "EMU0002") disconnected.TrySetResult(d); };
                AndroidConnect.Instance.DeviceConnectFailedEvent += onFailed;
                AndroidConnect.Instance.DeviceDisconnectedEvent += onDisconnected;
                try
                {
                    await PhoneOnUsb.PlugIn("EMU0002");
                    Assert.Same(disconnected.Task, await Task.WhenAny(disconnected.Task, Task.Delay(180000)));
                }
                finally
                {
                    AndroidConnect.Instance.DeviceConnectFailedEvent -= onFailed;
                    AndroidConnect.Instance.DeviceDisconnectedEvent -= onDisconnected;
                }

                Assert.Equal(ConnectErrorType.USBUnauthorized, failures.First());
                Assert.Null(AndroidConnect.Instance.GetDeviceBySerialNumber("EMU0002"));
                Assert.Null(phone.RunningPackage);
            }
        }
    }
}
