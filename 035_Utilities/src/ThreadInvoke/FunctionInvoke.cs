using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Utilities.ThreadInvoke
{
    /// <summary>
    /// Runs work off the calling thread, or on the main (UI) thread. An exception in the work is
    /// traced and handed to errorEvent (its message); finalEvent runs last, with true when the
    /// work ended without an exception.
    /// </summary>
    public static class FunctionInvoke
    {
        /// <summary>
        /// Starts action on a new background thread with the given name and returns at once.
        /// </summary>
        public static void InvokeByThread(Action action, string threadName = "", Action<string> errorEvent = null, Action<bool> finalEvent = null)
        {
            InvokeByThread(action, threadName, true, errorEvent, finalEvent);
        }

        public static void InvokeByThread(Action action, Action<bool> finalEvent)
        {
            InvokeByThread(action, "", true, null, finalEvent);
        }

        /// <summary>
        /// As above; isBackground false keeps the program alive until the thread ends.
        /// </summary>
        public static void InvokeByThread(Action action, string threadName, bool isBackground, Action<string> errorEvent = null, Action<bool> finalEvent = null)
        {
            var thread = new Thread(() => Run(action, threadName, errorEvent, finalEvent))
            {
                IsBackground = isBackground,
                Name = threadName
            };
            thread.Start();
        }

        /// <summary>
        /// Runs action as a task, after delay milliseconds when delay is above 0.
        /// </summary>
        public static Task InvokeByTaskFactory(Action action, int delay = 0, TaskCreationOptions options = TaskCreationOptions.None, Action errorEvent = null, Action<bool> finalEvent = null)
        {
            return Task.Factory.StartNew(() =>
            {
                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }
                Run(action, "Task", errorEvent == null ? (Action<string>)null : e => errorEvent(), finalEvent);
            }, CancellationToken.None, options, TaskScheduler.Default);
        }

        /// <summary>
        /// Runs action on the main thread and waits for it. Without a running WPF application
        /// it runs on the calling thread.
        /// </summary>
        public static void InvokeByMainThread(Action action, Action<string> errorEvent = null, Action finalEvent = null)
        {
            Dispatcher dispatcher = GetMainDispatcher();
            Action work = () => Run(action, "MainThread", errorEvent, finalEvent == null ? (Action<bool>)null : r => finalEvent());
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                work();
            }
            else
            {
                InvokeOn(dispatcher, work);
            }
        }

        /// <summary>
        /// Kept apart so that InvokeByMainThread also compiles where WindowsBase lacks this
        /// member (Mono), since it is only reached with a running WPF application.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvokeOn(Dispatcher dispatcher, Action work)
        {
            dispatcher.Invoke(work);
        }

        private static void Run(Action action, string name, Action<string> errorEvent, Action<bool> finalEvent)
        {
            bool result = false;
            try
            {
                action?.Invoke();
                result = true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("{0} failed: {1}", name, ex);
                try
                {
                    errorEvent?.Invoke(ex.Message);
                }
                catch (Exception callbackEx)
                {
                    Trace.TraceError("{0} error callback failed: {1}", name, callbackEx);
                }
            }
            finally
            {
                try
                {
                    finalEvent?.Invoke(result);
                }
                catch (Exception callbackEx)
                {
                    Trace.TraceError("{0} final callback failed: {1}", name, callbackEx);
                }
            }
        }

        /// <summary>
        /// The dispatcher of the running WPF application, looked up by name so that this class
        /// also loads where WPF is missing (Mono).
        /// </summary>
        private static Dispatcher GetMainDispatcher()
        {
            Type applicationType = Type.GetType("System.Windows.Application, PresentationFramework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35", false);
            object application = applicationType?.GetProperty("Current")?.GetValue(null, null);
            return (application as DispatcherObject)?.Dispatcher;
        }
    }
}
