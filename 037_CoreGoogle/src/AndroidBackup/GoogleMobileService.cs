using System;
using System.Collections.Generic;
using Core.Google.AndroidBackup.Models;
using Core.Google.Data.Model.device;
using Core.Google.Data.Tool.BaseTool;

namespace Core.Google.AndroidBackup
{
    // Stands in for the Google Android backup service: it signs in with the account and reads the
    // account's device backups (calls, messages, Wi-Fi) from GoogleHosts.AndroidBackupUrl, one
    // folder a device holding device.json, calls.json, messages.json and wifi.json.
    /// <summary>
    /// The signed-in session to a Google account's Android backups, handed on by
    /// LoginGoogleAndroidResultHandle.
    /// </summary>
    public class GoogleMobileService
    {
        private readonly string _account;
        private readonly string _password;
        private string _token;

        /// <summary>
        /// Raised with the page to open when the account asks for a second sign-in step.
        /// </summary>
        public event Action<string> GoogleTwoVerificationEvent;

        public GoogleMobileService(string account, string password)
        {
            _account = account;
            _password = password;
        }

        public string Account => _account;

        /// <summary>
        /// Signs in; false when the account or password is refused or Google can't be reached.
        /// </summary>
        public bool InitService()
        {
            Dictionary<string, string> answer = GoogleHttp.SignIn(_account, _password);
            if (answer.TryGetValue("Url", out string url))
            {
                GoogleTwoVerificationEvent?.Invoke(url);
            }
            answer.TryGetValue("Auth", out _token);
            return !string.IsNullOrEmpty(_token);
        }

        /// <summary>
        /// The messages lie in the same backup as the rest, so they need only the signed-in session.
        /// </summary>
        public bool InitMessageService()
        {
            return !string.IsNullOrEmpty(_token);
        }

        /// <summary>
        /// The devices the account holds backups of.
        /// </summary>
        public List<DeviceModel> GetListDevicesModel()
        {
            var devices = new List<DeviceModel>();
            foreach (RemoteEntry entry in GoogleHttp.List(GoogleHosts.AndroidBackupUrl, _token) ?? new List<RemoteEntry>())
            {
                if (!entry.folder) continue;
                DeviceModel device = GoogleHttp.GetJson<DeviceModel>(DeviceUrl(entry.name, "device.json"), _token) ?? new DeviceModel();
                device.DeviceID = entry.name;
                devices.Add(device);
            }
            return devices;
        }

        public List<Call> GetCalls(string deviceId)
        {
            return GoogleHttp.GetJson<List<Call>>(DeviceUrl(deviceId, "calls.json"), _token) ?? new List<Call>();
        }

        public List<Message> GetMessages(string deviceId)
        {
            return GoogleHttp.GetJson<List<Message>>(DeviceUrl(deviceId, "messages.json"), _token) ?? new List<Message>();
        }

        public List<WifiConfig> GetWifiConfig(string deviceId)
        {
            return GoogleHttp.GetJson<List<WifiConfig>>(DeviceUrl(deviceId, "wifi.json"), _token) ?? new List<WifiConfig>();
        }

        private static string DeviceUrl(string deviceId, string file)
        {
            return GoogleHosts.AndroidBackupUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(deviceId ?? "") + "/" + file;
        }
    }
}
