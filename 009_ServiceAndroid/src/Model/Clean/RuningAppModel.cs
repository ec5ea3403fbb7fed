/*
 * Settable data holder that describes one running app and its memory size; it contains no logic.
 */
using System;
using System.Security.Policy;

namespace Service.Android.Model.Clean
{
    public class RuningAppModel
    {
        public String PackageName { get; set; }
        public long MemorySize { get; set; }
        public String AppName { get; set; }
        public String AppVersion { get; set; }

    }
}
