using System.Collections.Generic;

namespace Utilities.ThreadOperation
{
    /// <summary>
    /// One request to stop work: every ThreadControl paused while the request is open is resumed
    /// together when it closes, whether the stop was confirmed or not.
    /// </summary>
    public class ThreadHandle
    {
        private readonly List<ThreadControl> _paused = new List<ThreadControl>();

        /// <summary>
        /// Set by the work that has answered this request (ended its own process and requests).
        /// </summary>
        public bool IsHandled { get; set; }

        internal void AddPaused(ThreadControl control)
        {
            lock (_paused)
            {
                if (!_paused.Contains(control))
                {
                    _paused.Add(control);
                }
            }
        }

        internal void ResumeAll()
        {
            lock (_paused)
            {
                _paused.ForEach(p => p.ResumeThread());
                _paused.Clear();
            }
        }
    }
}
