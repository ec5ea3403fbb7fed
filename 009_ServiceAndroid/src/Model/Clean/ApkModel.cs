/*
 * Plain data holder describing one APK file; every property can be set freely, and no values are
 * checked.
 */
using System;

namespace Service.Android.Model.Clean
{
    public class ApkModel
    {
        public string FileName { get; set; }
        public string PackageName { get; set; }
        public long FileSize { get; set; }
        public string Version { get; set; }
        public long CreateTime { get; set; }
        public string Path { get; set; }
    }
}
