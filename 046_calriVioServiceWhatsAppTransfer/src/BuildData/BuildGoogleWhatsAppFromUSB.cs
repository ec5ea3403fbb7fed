using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Core.AndroidSupport.AdbTool;

namespace calriVio.Service.WhatsAppTransfer.BuildData
{
    /// <summary>
    /// Readies a phone on USB for restoring a WhatsApp backup from Google Drive: whether it is
    /// locked, which WhatsApp it holds and whether it is signed in, and the accounts its screen
    /// shows (read from the screen's window dump, "uiautomator dump").
    /// </summary>
    public class BuildGoogleWhatsAppFromUSB
    {
        private const string WhatsAppPackage = "com.whatsapp";
        private const string AccountFailed = "ACCOUNT_FAILED";

        private string _serialNumber;

        public BuildGoogleWhatsAppFromUSB(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        public bool GetIsLockScreen()
        {
            string window = AdbHelper.ExecuteAdb(_serialNumber, "shell dumpsys window");
            return window.Contains("mDreamingLockscreen=true") || window.Contains("mShowingLockscreen=true") || window.Contains("isStatusBarKeyguard=true");
        }

        /// <summary>
        /// The Google account (an e-mail address) the screen shows, or "".
        /// </summary>
        public string GetScreenGoogleAccount()
        {
            return GetScreenTexts().Select(p => Regex.Match(p, @"[\w.+-]+@[\w-]+(\.[\w-]+)+")).FirstOrDefault(p => p.Success)?.Value ?? "";
        }

        public WhatsAppInstallType CheckWhatsAppInstalled()
        {
            string packages = AdbHelper.ExecuteAdb(_serialNumber, "shell pm list packages " + WhatsAppPackage);
            if (!packages.Split('\n').Any(p => p.Trim() == "package:" + WhatsAppPackage))
            {
                return WhatsAppInstallType.NotExisted;
            }
            var match = Regex.Match(AdbHelper.ExecuteAdb(_serialNumber, "shell dumpsys package " + WhatsAppPackage), @"versionName=([\d.]+)");
            // The old WhatsApp (2.11) stays behind the versions that restore a Google Drive backup,
            // as the USB restore tells them apart.
            if (match.Success && Version.TryParse(match.Groups[1].Value, out Version version) && !(version.Major > 2 || version.Minor > 11))
            {
                return WhatsAppInstallType.LowVersion;
            }
            return WhatsAppInstallType.OnlyWhatsApp;
        }

        /// <summary>
        /// WhatsApp is signed in when the screen shows one of its pages other than the welcome and
        /// registration pages.
        /// </summary>
        public bool CheckWhatsAppIsLogin()
        {
            var ids = GetScreenNodes().Select(p => (string)p.Attribute("resource-id") ?? "").Where(p => p.StartsWith(WhatsAppPackage + ":id/")).ToList();
            return ids.Any() && !ids.Any(p => p.Contains("eula") || p.Contains("registration") || p.Contains("verify"));
        }

        /// <summary>
        /// The account the screen shows when it is the one expected; "ACCOUNT_FAILED" when the screen
        /// shows WhatsApp with another account, "" when it shows no WhatsApp page.
        /// </summary>
        public string GetScreenWhatsAppAccount(string expectedAccount)
        {
            var nodes = GetScreenNodes();
            if (nodes.Any(p => (string)p.Attribute("text") == expectedAccount))
            {
                return expectedAccount;
            }
            return nodes.Any(p => ((string)p.Attribute("package") ?? "") == WhatsAppPackage) ? AccountFailed : "";
        }

        private List<string> GetScreenTexts()
        {
            return GetScreenNodes().Select(p => (string)p.Attribute("text")).Where(p => !string.IsNullOrEmpty(p)).ToList();
        }

        /// <summary>
        /// The nodes of the screen's window dump; none when it can't be read.
        /// </summary>
        private List<XElement> GetScreenNodes()
        {
            AdbHelper.ExecuteAdb(_serialNumber, "shell uiautomator dump /sdcard/window_dump.xml");
            string dump = AdbHelper.ExecuteAdb(_serialNumber, "shell cat /sdcard/window_dump.xml");
            int start = dump.IndexOf("<hierarchy");
            int end = dump.LastIndexOf("</hierarchy>");
            if (start < 0 || end < start)
            {
                return new List<XElement>();
            }
            try
            {
                return XElement.Parse(dump.Substring(start, end - start + "</hierarchy>".Length)).Descendants("node").ToList();
            }
            catch (Exception)
            {
                return new List<XElement>();
            }
        }
    }
}
