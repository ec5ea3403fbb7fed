using System;
using System.IO;
using System.Text;

namespace GarviVo.Util
{
    // Stands in for the AirTrafficHost and CoreFoundation calls of the air-traffic (ATH) media sync
    // (the ATHostConnection* and CF* members below); LoadResource and GetPrivateProfileString are
    // the library's own.
    /// <summary>
    /// The library's resources and settings files, and the native calls of the air-traffic
    /// sync. The emulated iPhone runs no ATH service: no host connection is made (0), every
    /// connection call fails (-1) and no message ever arrives (0). The CoreFoundation string and
    /// dictionary calls answer as for empty objects.
    /// </summary>
    public static unsafe class iTunesAPI
    {
        /// <summary>
        /// Writes the embedded resource to tempPath\fileName and returns that path; "" when the
        /// assembly has no such resource.
        /// </summary>
        public static string LoadResource(string tempPath, string resourceName, string fileName)
        {
            using (Stream stream = typeof(iTunesAPI).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    return "";
                }
                Directory.CreateDirectory(tempPath);
                string path = Path.Combine(tempPath, fileName);
                using (FileStream file = File.Create(path))
                {
                    stream.CopyTo(file);
                }
                return path;
            }
        }

        /// <summary>
        /// Reads key=value from [section] of an INI file into value (at most size - 1
        /// characters); defaultValue (or "") when it is not there. Returns the length read.
        /// </summary>
        public static int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder value, int size, string filePath)
        {
            string found = defaultValue ?? "";
            string current = null;
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = line.Substring(1, line.Length - 2).Trim();
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals > 0 && string.Equals(current, section, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(line.Substring(0, equals).Trim(), key, StringComparison.OrdinalIgnoreCase))
                {
                    found = line.Substring(equals + 1).Trim();
                    break;
                }
            }
            if (found.Length > size - 1)
            {
                found = found.Substring(0, size - 1);
            }
            value.Clear().Append(found);
            return found.Length;
        }

        private const int NoService = -1;

        public static long ATHostConnectionCreateWithLibrary(void* libraryId, void* deviceId, void* setupPath)
        {
            return 0;
        }

        public static int ATHostConnectionSendPowerAssertion(long connection, void* value)
        {
            return NoService;
        }

        public static int ATHostConnectionRetain(long connection)
        {
            return NoService;
        }

        public static int ATHostConnectionSendHostInfo(long connection, void* hostInfo)
        {
            return NoService;
        }

        public static long ATHostConnectionReadMessage(long connection)
        {
            return 0;
        }

        public static int ATHostConnectionInvalidate(long connection)
        {
            return NoService;
        }

        public static int ATHostConnectionRelease(long connection)
        {
            return NoService;
        }

        public static IntPtr ATCFMessageGetName(long message)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// No CoreFoundation runs here: strings get no handle and read back empty.
        /// </summary>
        public static IntPtr StringToCFString(string text)
        {
            return IntPtr.Zero;
        }

        public static string CFStringRefToString(IntPtr cfString)
        {
            return "";
        }

        public static void* CFDictionaryCreateMutable(int allocator, int capacity, IntPtr keyCallBacks, IntPtr valueCallBacks)
        {
            return (void*)0;
        }

        public static void CFDictionarySetValue(void* dictionary, void* key, void* value)
        {
        }

        public static bool CFDictionaryContainsKey(IntPtr dictionary, void* key)
        {
            return false;
        }

        public static IntPtr CFDictionaryGetValue(void* dictionary, IntPtr key)
        {
            return IntPtr.Zero;
        }

        public static nint CFArrayCreateMutable(int allocator, int capacity, void* callBacks)
        {
            return 0;
        }

        public static void* CFPropertyListCreateXMLData(int allocator, void* propertyList)
        {
            return (void*)0;
        }

        public static void* CFDataGetBytePtr(void* data)
        {
            return (void*)0;
        }

        public static int CFDataGetLength(void* data)
        {
            return 0;
        }
    }
}
