/*
 * Static connection constants: a writable local port, three readonly phone-side port numbers, and
 * the app's package name, launch activity and APK file name.
 */
using Project.AndroidData.Connect;
using System;

namespace Core.AndroidConnect.New.Info
{
    public class DeviceConfig
    {
        public static int port = 50000;
        public static readonly int phonePort = 9928;
        public static readonly int phoneSocket = 9999;
        public static readonly int phoneCleanSocket = 2487;
        public static readonly String packageName = "com.calrivio.droidkit";
        public static readonly String activity = ".view.activity.LaunchActivity";
        public static readonly String appPath = $"imobieservice.apk";
    }
}
