/*
 * Trace listener that writes messages to a StreamWriter supplied after construction, and
 * serialises each write on a lock object passed in by the caller.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace GarviVo
{
    class TraceLogger : TraceListener
    {
        StreamWriter _file;
        object _lockObject;

        public TraceLogger(Object locker)
        {
            _lockObject = locker;
        }

        public void SetFileStream(StreamWriter stream)
        {
            _file = stream;
        }

        public override void Write(string message)
        {
            // Until SetFileStream supplies a writer, messages are dropped silently.
            if (_file == null) return;

            lock (_lockObject)
            {
                _file.Write(message);
                // Flushing inside the lock puts each message in the stream before another write
                // can start.
                _file.Flush();
            }
        }

        public override void WriteLine(string message)
        {
            if (_file == null) return;

            lock (_lockObject)
            {
                _file.WriteLine(message);
                _file.Flush();
            }
        }
    }
}
