using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Management;
using System.Text.RegularExpressions;
using Service.Android.Rom.Model;

namespace Service.Android.Rom
{
    /// <summary>
    /// Reads the firmware of a Samsung phone that is on USB without adb (MTP only), through the
    /// modem port its USB driver opens: the phone answers AT+DEVCONINFO with its model (MN), sales
    /// code (PRD) and versions (VER, PDA/CSC/modem/...).
    /// </summary>
    public class GetMTPRomInfo
    {
        /// <summary>
        /// Null when no Samsung modem port answers.
        /// </summary>
        public SamRomModel GetSamsungRomModel()
        {
            foreach (string port in SamsungModemPorts())
            {
                try
                {
                    string answer = Ask(port, "AT+DEVCONINFO");
                    Trace.TraceInformation("devconinfo of " + port + ": " + answer);
                    var model = Parse(answer);
                    if (model != null)
                    {
                        return model;
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceWarning("read rom info from " + port + " failed: " + ex.Message);
                }
            }
            return null;
        }

        private static SamRomModel Parse(string answer)
        {
            string versions = Field(answer, "VER");
            if (string.IsNullOrEmpty(versions))
            {
                return null;
            }
            string[] parts = versions.Split('/');
            return new SamRomModel
            {
                Model = Field(answer, "MN"),
                Region = Field(answer, "PRD"),
                PDAVersion = parts[0],
                CSCVersion = parts.Length > 1 ? parts[1] : null,
                MODEMVersion = parts.Length > 2 ? parts[2] : null,
            };
        }

        private static string Field(string answer, string name)
        {
            var match = Regex.Match(answer, @"(?:^|[;:\s])" + name + @"\(([^)]*)\)");
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        private static string Ask(string port, string command)
        {
            using (var serial = new SerialPort(port, 115200) { ReadTimeout = 3000, WriteTimeout = 3000, NewLine = "\r\n" })
            {
                serial.Open();
                serial.DiscardInBuffer();
                serial.Write(command + "\r\n");
                string answer = "";
                DateTime end = DateTime.Now.AddSeconds(3);
                while (DateTime.Now < end && !answer.Contains("OK") && !answer.Contains("ERROR"))
                {
                    answer += serial.ReadExisting();
                    System.Threading.Thread.Sleep(100);
                }
                return answer;
            }
        }

        private static string[] SamsungModemPorts()
        {
            var ports = new System.Collections.Generic.List<string>();
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT AttachedTo, Description FROM Win32_POTSModem"))
                {
                    foreach (var modem in searcher.Get())
                    {
                        if ((modem["Description"]?.ToString() ?? "").IndexOf("SAMSUNG", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            ports.Add(modem["AttachedTo"]?.ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("list samsung modems failed: " + ex.Message);
            }
            return ports.ToArray();
        }
    }
}
