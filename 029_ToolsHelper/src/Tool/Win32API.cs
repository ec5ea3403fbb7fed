using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ToolsHelper.Tool
{
    /// <summary>
    /// The Windows API calls the tools make: ini files, user accounts, and the OS bitness.
    /// </summary>
    public static class Win32API
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct USER_INFO_0
        {
            public string UserName;
        }

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
        public static extern int NetUserEnum(string serverName, int level, int filter, out IntPtr bufPtr, int prefMaxLen, out int entriesRead, out int totalEntries, out int resumeHandle);

        [DllImport("Netapi32.dll")]
        public static extern int NetApiBufferFree(IntPtr buffer);

        [DllImport("Advapi32.dll")]
        public static extern bool GetUserName(byte[] lpBuffer, int[] nSize);

        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
