using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Service.Android.Rom.Model;

namespace Service.Android.Rom
{
    /// <summary>
    /// Reads the firmware of a Samsung phone on adb from its system properties.
    /// </summary>
    public class GetRomInfo
    {
        private readonly string _serialNumber;

        public GetRomInfo(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Null when adb gives no properties; a property the phone lacks stays null.
        /// </summary>
        public SamRomModel GetSamsungRomModel()
        {
            var props = ReadProperties();
            if (props.Count == 0)
            {
                Trace.TraceWarning("read rom info of <" + _serialNumber + "> failed");
                return null;
            }
            string modem = Value(props, "gsm.version.baseband");
            return new SamRomModel
            {
                Model = Value(props, "ro.product.model"),
                Region = Value(props, "ro.csc.sales_code"),
                PDAVersion = Value(props, "ro.build.PDA"),
                CSCVersion = Value(props, "ril.official_cscver"),
                // Phones with two modems list both, comma separated; the first is the phone's.
                MODEMVersion = modem?.Split(',')[0].Trim(),
            };
        }

        private static string Value(Dictionary<string, string> props, string key)
        {
            string value;
            return props.TryGetValue(key, out value) && value.Length > 0 ? value : null;
        }

        /// <summary>
        /// "adb shell getprop" prints one "[key]: [value]" line a property.
        /// </summary>
        private Dictionary<string, string> ReadProperties()
        {
            var props = new Dictionary<string, string>();
            string serial = (_serialNumber ?? "").Replace("\"", "").Replace("\r", "").Replace("\n", "");
            var process = new Process
            {
                StartInfo = { FileName = "cmd.exe", UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, CreateNoWindow = true }
            };
            process.Start();
            process.StandardInput.WriteLine("adb.exe -s \"" + serial + "\" shell getprop&exit");
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Close();
            foreach (Match match in Regex.Matches(output, @"^\[(.+?)\]: \[(.*?)\]\r?$", RegexOptions.Multiline))
            {
                props[match.Groups[1].Value] = match.Groups[2].Value;
            }
            return props;
        }
    }
}
