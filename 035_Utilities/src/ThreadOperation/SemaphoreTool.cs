using System;
using System.Threading;
using System.Threading.Tasks;

namespace Utilities.ThreadOperation
{
    /// <summary>
    /// Runs queued actions on the thread pool, at most maxParallel at a time. Once skipped,
    /// actions that have not started yet are dropped.
    /// </summary>
    public class SemaphoreTool : ThreadControl
    {
        private readonly SemaphoreSlim _semaphore;

        /// <summary>
        /// taskCount: how many actions the caller means to queue (0 when not known).
        /// </summary>
        public SemaphoreTool(int taskCount, int maxParallel)
        {
            _semaphore = new SemaphoreSlim(maxParallel, maxParallel);
        }

        private int _pendingCount;

        /// <summary>
        /// True when every action queued so far has run (or been dropped).
        /// </summary>
        public bool IsAllFinished => Volatile.Read(ref _pendingCount) == 0;

        public Task InvokeByTask(Action<object> action, object parameter)
        {
            Interlocked.Increment(ref _pendingCount);
            return Task.Run(() =>
            {
                _semaphore.Wait();
                try
                {
                    CheckThread();
                    if (!IsSkip)
                    {
                        action(parameter);
                    }
                }
                finally
                {
                    _semaphore.Release();
                    Interlocked.Decrement(ref _pendingCount);
                }
            });
        }
    }
}
