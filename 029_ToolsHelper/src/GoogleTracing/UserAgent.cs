/*
 * Picks a fixed Opera-style user agent string that names the running Windows NT version, looked up
 * by major.minor in a table.
 */
using System;
using System.Collections.Generic;

namespace ToolsHelper.GoogleTracing
{
    public class UserAgent
    {
        private const string WindowsXP = @"5.1";
        private const string Windows2003 = @"5.2";
        private const string Windows7 = @"6.1";
        private const string Windows8 = @"6.2";
        private const string Windows10 = @"10.0";
        private const string Windows2000 = @"5.0";
        private const string WindowsVista = @"6.0";

        /// <summary>
        /// Keys are major.minor strings in the same form GetUserAgent builds; "Other" is used only
        /// when the major version is below 5.
        /// </summary>
        private Dictionary<string, string> winNTMap = new Dictionary<string, string>
        {
            {"Other","Opera/9.80 (Windows NT 4.0)"},
            {"5.0", "Opera/9.80 (Windows NT 5.0)"},
            {"5.1", "Opera/9.80 (Windows NT 5.1)"},
            {"5.2", "Opera/9.80 (Windows NT 5.2)"},
            {"6.1", "Opera/9.80 (Windows NT 6.1)"},
            {"6.0", "Opera/9.80 (Windows NT 6.0)"},
            {"6.2", "Opera/9.80 (Windows NT 6.2)"},
            {"10.0", "Opera/9.80 (Windows NT 10.0)"},
        };

        public string GetUserAgent()
        {
            string userAgent = "";

            // Any major below 5 gets the NT 4.0 entry.
            if (Environment.OSVersion.Version.Major < 5)
            {
                return winNTMap["Other"];
            }
            string version = Environment.OSVersion.Version.Major.ToString() + "." + Environment.OSVersion.Version.Minor.ToString();
            // For version 6.1 the key is "6.1" and the result is Opera/9.80 (Windows NT 6.1);
            // versions missing from the table, such as 6.3, return an empty string.
            if (winNTMap.ContainsKey(version))
            {
                return winNTMap[version];
            }
            return userAgent;
        }


    }
}
