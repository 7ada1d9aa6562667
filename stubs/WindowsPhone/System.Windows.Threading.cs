// Stand-in for the WP8 SDK's System.Windows.Threading: the UI thread's Dispatcher (a queue the host runs) and DispatcherTimer.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    /// <summary>One UI thread: BeginInvoke queues work from any thread; the host runs it with RunPending.</summary>
    public class Dispatcher
    {
        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private readonly SemaphoreSlim _signal = new SemaphoreSlim(0);

        public void BeginInvoke(Action a)
        {
            _queue.Enqueue(a);
            _signal.Release();
        }

        public void BeginInvoke(Delegate d, params object[] args) { BeginInvoke(() => d.DynamicInvoke(args)); }

        /// <summary>For the host: runs queued work (and what it queues) until the queue is empty; false if there was none.</summary>
        public bool RunPending()
        {
            bool ran = false;
            Action a;
            while (_queue.TryDequeue(out a))
            {
                _signal.Wait(0);
                a();
                ran = true;
            }
            return ran;
        }

        /// <summary>For the host: waits until work is queued (a web answer, a timer tick) or the time is up.</summary>
        public bool WaitForWork(TimeSpan timeout)
        {
            if (!_queue.IsEmpty) return true;
            if (!_signal.Wait(timeout)) return false;
            _signal.Release();
            return true;
        }
    }

    /// <summary>Ticks through the dispatcher queue every Interval while started.</summary>
    public class DispatcherTimer
    {
        private Timer _timer;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get { return _timer != null; } }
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
