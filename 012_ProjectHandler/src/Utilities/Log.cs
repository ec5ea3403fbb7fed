/*
 * Collects timestamped messages in the in-memory buffer of a lazily created singleton, echoing
 * them to the console unless asked not to. SetLogDirectoryPath picks the file, and Save appends
 * the whole buffer to it. If no path was set, Save writes nothing to disk.
 */
using System;
using System.Text;
using System.IO;

namespace Project.Handler.Utilities
{
    class Log
    {
        static object _lockInit = new object();

        static Log _instance = null;
        StringBuilder log = new StringBuilder();
        string logPath;

        private Log()
        {
        }

        public static Log Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null) _instance = new Log();
                    }
                }

                return _instance;
            }
        }

        public void SetLogDirectoryPath(string path)
        {
            string defaultDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            // With no requested folder, the Logs folder under the application base directory is
            // used.
            if (string.IsNullOrEmpty(path)) path = defaultDirectory;

            //创建目录
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                WriteLine("create directory <" + path + "> ex: " + ex.Message);
                path = defaultDirectory;
            }

            // This second attempt creates either the fallback folder or, after success above, the
            // same folder again; if it throws, logPath stays unset. The file name holds the
            // four-digit year and two-digit month, so one file collects a month of runs.
            try
            {
                Directory.CreateDirectory(path);
                logPath = Path.Combine(path, string.Format("log_{0:yyyyMM}.txt", DateTime.Now));
            }
            catch (Exception)
            {
            }
        }

        public static void WriteLine(string msg, bool isWirteConsole = true)
        {
            if (isWirteConsole) ConsoleController.WriteLine(msg);
            // The console gets the bare message, while the buffer line is prefixed with the time
            // and " >> ".
            Instance.log.AppendLine(string.Format("{0:yyyy-MM-dd HH:mm:ss} >> {1}", DateTime.Now, msg));
        }

        public static void NewLine()
        {
            ConsoleController.WriteLine("");
            Instance.log.AppendLine("");
        }

        public static void Save()
        {
            WriteLine("------------------log info end------------------", true);
            NewLine();

            if (string.IsNullOrEmpty(Instance.logPath)) return;
            try
            {
                File.AppendAllText(Instance.logPath, Instance.log.ToString());
            }
            catch (Exception ex)
            {
                ConsoleController.WriteLine("save log ex: " + ex.Message);
            }
        }
    }
}
