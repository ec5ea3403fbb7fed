using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Utilities.AppTool;

namespace Utilities.Log
{
    /// <summary>
    /// Writes the program's trace lines to its log: one file a month, "log_YYYYMM.txt", in the
    /// ErrorLog folder of the program's application data (the folder the feedback form sends and
    /// the handler's -log writes to), each line "yyyy-MM-dd HH:mm:ss >> text".
    /// </summary>
    public class LogListener : TraceListener
    {
        private readonly object _lock = new object();
        private readonly string _folder;
        private readonly StringBuilder _pending = new StringBuilder();

        public LogListener() : this(Path.Combine(ApplicationTool.GetAPPDATAPath(), "ErrorLog"))
        {
        }

        public LogListener(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Text written without a line end (the trace header) starts the next line.
        /// </summary>
        public override void Write(string message)
        {
            lock (_lock)
            {
                _pending.Append(message);
            }
        }

        public override void WriteLine(string message)
        {
            try
            {
                lock (_lock)
                {
                    string text = string.Format("{0:yyyy-MM-dd HH:mm:ss} >> {1}{2}", DateTime.Now, _pending, message);
                    _pending.Clear();
                    Directory.CreateDirectory(_folder);
                    string path = Path.Combine(_folder, string.Format("log_{0:yyyyMM}.txt", DateTime.Now));
                    File.AppendAllText(path, text + Environment.NewLine);
                }
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
