// Stand-in for the WP8 SDK's System.Windows.Threading: the UI thread's Dispatcher (a queue the host runs) and DispatcherTimer.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>One UI thread: BeginInvoke queues work from any thread; the host runs it with RunPending.</summary>
    public class Dispatcher
    {
        private readonly Queue<Action> _queue = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            lock (_queue)
            {
                _queue.Enqueue(a);
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>For the host: runs queued work (and what it queues) until the queue is empty; false if there was none.</summary>
        public bool RunPending()
        {
            bool ran = false;
            while (true)
            {
                Action a;
                lock (_queue)
                {
                    if (_queue.Count == 0) return ran;
                    a = _queue.Dequeue();
                }
                a();
                ran = true;
            }
        }

        /// <summary>For the host: waits until work is queued (a web answer, a timer tick) or the time is up.</summary>
        public bool WaitForWork(TimeSpan timeout)
        {
            lock (_queue) return _queue.Count > 0 || Monitor.Wait(_queue, timeout);
        }
    }

    /// <summary>Ticks through the dispatcher queue every Interval while started.</summary>
    public class DispatcherTimer
    {
        private Timer _timer;

        public TimeSpan Interval { get; set; }
        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            var ms = Math.Max(1, (long)Interval.TotalMilliseconds);
            Timer timer = null;
            timer = new Timer(_ => Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (_timer == timer && Tick != null) Tick(this, EventArgs.Empty);
            }), null, ms, ms);
            _timer = timer;
        }

        public void Stop()
        {
            if (_timer != null) _timer.Dispose();
            _timer = null;
        }
    }
}
