using System;
using System.Diagnostics;
using System.Threading;

namespace Utilities.ThreadOperation
{
    /// <summary>
    /// Base for long-running work that can be paused and stopped. The worker calls CheckThread at
    /// safe points (it blocks while paused) and then reads IsSkip. A stop request pauses the work,
    /// asks the optional callback (a confirmation) and, if confirmed, marks it skipped.
    /// </summary>
    public class ThreadControl
    {
        [ThreadStatic]
        private static ThreadHandle _currentRequest;

        private readonly ManualResetEvent _running = new ManualResetEvent(true);

        public bool IsSkip { get; private set; }

        /// <summary>
        /// Blocks while the work is paused.
        /// </summary>
        public void CheckThread()
        {
            _running.WaitOne();
        }

        public void PauseThread()
        {
            _running.Reset();
            _currentRequest?.AddPaused(this);
            OnThreadPaused();
        }

        public void ResumeThread()
        {
            _running.Set();
        }

        public void SkipThread()
        {
            SkipThread(new ThreadHandle(), null);
        }

        public void SkipThread(Func<bool> callBack)
        {
            SkipThread(new ThreadHandle(), callBack);
        }

        /// <summary>
        /// Pauses, asks callBack (none means yes) and marks the work skipped when it answers true.
        /// Work paused under the same handle (by OnThreadPaused/OnCurretnThreadSkiped overrides) is
        /// resumed when the outermost request ends.
        /// </summary>
        public void SkipThread(ThreadHandle handleModel, Func<bool> callBack = null)
        {
            var handle = handleModel ?? new ThreadHandle();
            var outer = _currentRequest;
            _currentRequest = handle;
            try
            {
                PauseThread();
                if (callBack == null || callBack())
                {
                    IsSkip = true;
                    OnCurretnThreadSkiped(handle);
                }
            }
            finally
            {
                _currentRequest = outer;
                if (outer != handle)
                {
                    handle.ResumeAll();
                }
            }
        }

        /// <summary>
        /// Stops at once, without a confirmation.
        /// </summary>
        public void SkipThreadWithoutRequest()
        {
            SkipThread(new ThreadHandle(), null);
        }

        public virtual void OnCurretnThreadSkiped(ThreadHandle handle)
        {
        }

        public virtual void OnThreadPaused()
        {
        }

        public void WriteDebugInfo(string message)
        {
            Trace.WriteLine(GetType().Name + ": " + message);
        }

        public void WriteInfo(string message)
        {
            Trace.TraceInformation(GetType().Name + ": " + message);
        }

        public void WriteWarning(string message)
        {
            Trace.TraceWarning(GetType().Name + ": " + message);
        }

        public void WriteError(string message)
        {
            Trace.TraceError(GetType().Name + ": " + message);
        }
    }
}
