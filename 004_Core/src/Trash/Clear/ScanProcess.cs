using Core.Connection.Android.Utilities;
using Core.Trash.Clear.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Core.Trash.Clear
{
    /// <summary>
    /// Lists the apps running on the phone with "adb shell ps": each process named after a package
    /// counts once, its service processes ("package:service") added to its memory.
    /// </summary>
    public class ScanProcess
    {
        private readonly string _serialNumber;

        public ScanProcess(string serialNumber)
        {
            _serialNumber = serialNumber;
        }

        public event Action<ProcessModel> ScanProgress;

        public event Action ScanComplete;

        /// <summary>
        /// Scans on its own thread; ScanComplete follows the last ScanProgress.
        /// </summary>
        public void StartScan()
        {
            new Thread(() =>
            {
                GetProcesses(_serialNumber).ForEach(p => ScanProgress?.Invoke(p));
                ScanComplete?.Invoke();
            }) { IsBackground = true, Name = "ScanProcess" }.Start();
        }

        internal static List<ProcessModel> GetProcesses(string serialNumber)
        {
            string output = ProcessTool.RunProcessWidthOutput("cmd.exe", $"/c adb -s {serialNumber} shell ps -A -o RSS,NAME");
            var rss = new Dictionary<string, long>();
            foreach (string line in output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Skip(1))
            {
                string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                long size;
                if (words.Length != 2 || !long.TryParse(words[0], out size) || !words[1].Contains(".") || words[1].Contains("/"))
                {
                    continue;
                }
                string package = words[1].Split(':')[0];
                rss[package] = (rss.ContainsKey(package) ? rss[package] : 0) + size;
            }
            return rss.Select(p => new ProcessModel { PackageName = p.Key, Rss = p.Value.ToString() }).ToList();
        }
    }
}
