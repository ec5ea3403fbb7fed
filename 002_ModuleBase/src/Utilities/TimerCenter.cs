/*
 * Keeps named repeating DispatcherTimers so that a callback can be started, replaced or stopped by
 * name from anywhere through the shared Instance.
 */
using System;
using System.Windows.Threading;
using System.Collections.Concurrent;

namespace Module.Base.Utilities
{
    public class TimerCenter
    {
        private static TimerCenter _instance;
        private static readonly object _lockInit = new object();

        private TimerCenter()
        {
            timers = new ConcurrentDictionary<string, DispatcherTimer>();
        }

        public static TimerCenter Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockInit)
                    {
                        if (_instance == null)
                        {
                            _instance = new TimerCenter();
                        }
                    }
                }
                return _instance;
            }
        }

        private ConcurrentDictionary<string, DispatcherTimer> timers;

        public void StartTimer(string name, int seconds, EventHandler callBack)
        {
            if (string.IsNullOrEmpty(name))
                return;
            // Negative seconds become 0, so -5 gives a zero interval.
            seconds = Math.Max(0, seconds);

            //移除已存在的定时器
            if (timers.TryRemove(name, out DispatcherTimer timer))
            {
                // Starting a name that is already running stops and replaces the old timer, so the
                // old callback no longer fires.
                timer.Stop();
            }

            //新定时器要在UI线程上创建
            timer = new DispatcherTimer();
            // The timer ticks on the dispatcher of the calling thread and repeats until StopTimer.
            timer.Tick += callBack;
            timer.Interval = TimeSpan.FromSeconds(seconds);
            timer.Start();

            timers.TryAdd(name, timer);
        }

        public void StopTimer(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            // Unknown or already stopped names are ignored.
            if (timers.TryRemove(name, out DispatcherTimer timer))
            {
                timer.Stop();
            }
        }
    }
}
