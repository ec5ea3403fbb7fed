using System;
using System.IO;
using ToolsHelper.RegisterInfo;

namespace ToolsHelper.SysLog
{
    /// <summary>
    /// The libraries' log: each line, with its time and kind, is appended to
    /// log_yyyyMMdd.txt in the Logs folder under the program's temp folder.
    /// </summary>
    public static class LogMessager
    {
        public enum LogMessageType
        {
            Info,
            Debug,
            Warn,
            Error,
            ERROR
        }

        private static readonly object writeLock = new object();

        /// <summary>
        /// Folder the log files go to; the program may point it elsewhere.
        /// </summary>
        public static string LogFolder = Path.Combine(Path.GetTempPath(), SoftwareInfo.RunIncName, "Logs");

        public static void WriteInfo(string message)
        {
            Write(message, LogMessageType.Info);
        }

        public static void WriteDebug(string message)
        {
            Write(message, LogMessageType.Debug);
        }

        /// <summary>
        /// A log that cannot be written is dropped: logging never stops the caller.
        /// </summary>
        /// <summary>
        /// Writes an error line.
        /// </summary>
        public static void Write(string message)
        {
            Write(message, LogMessageType.Error);
        }

        public static void Write(string message, LogMessageType type)
        {
            try
            {
                lock (writeLock)
                {
                    Directory.CreateDirectory(LogFolder);
                    string file = Path.Combine(LogFolder, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                    File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", DateTime.Now, type.ToString().ToUpperInvariant(), message, Environment.NewLine));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
