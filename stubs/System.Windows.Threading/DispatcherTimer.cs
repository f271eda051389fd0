// Stands in for Silverlight's System.Windows.Threading.DispatcherTimer. A System.Threading.Timer
// counts the interval; each tick is raised on the dispatcher thread (Deployment.Current.Dispatcher),
// and the next interval starts only after that Tick handler has run, so ticks never overlap.
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private readonly object mLock = new object();
        private readonly Timer mTimer;
        private TimeSpan mInterval = TimeSpan.Zero;
        private bool mEnabled;
        private int mGeneration;

        public event EventHandler Tick;

        public DispatcherTimer()
        {
            mTimer = new Timer(OnElapsed);
        }

        public TimeSpan Interval
        {
            get { return mInterval; }
            set
            {
                lock (mLock)
                {
                    mInterval = value;
                    if (mEnabled)
                        Schedule();
                }
            }
        }

        public bool IsEnabled
        {
            get { return mEnabled; }
            set
            {
                if (value)
                    Start();
                else
                    Stop();
            }
        }

        public void Start()
        {
            lock (mLock)
            {
                mEnabled = true;
                Schedule();
            }
        }

        public void Stop()
        {
            lock (mLock)
            {
                mEnabled = false;
                mGeneration++;
                mTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        // Called with mLock held: a new generation makes any tick already under way stale.
        private void Schedule()
        {
            mGeneration++;
            // A zero interval ticks as often as the dispatcher allows; 1 ms keeps it from spinning.
            long due = Math.Max(1L, (long)mInterval.TotalMilliseconds);
            mTimer.Change(due, Timeout.Infinite);
        }

        private void OnElapsed(object state)
        {
            int generation;
            lock (mLock)
            {
                if (!mEnabled)
                    return;
                generation = mGeneration;
            }
            Deployment.Current.Dispatcher.BeginInvoke(() => RaiseTick(generation));
        }

        private void RaiseTick(int generation)
        {
            lock (mLock)
            {
                if (!mEnabled || generation != mGeneration)
                    return;
            }

            EventHandler tick = Tick;
            if (tick != null)
                tick(this, EventArgs.Empty);

            lock (mLock)
            {
                if (mEnabled && generation == mGeneration)
                {
                    long due = Math.Max(1L, (long)mInterval.TotalMilliseconds);
                    mTimer.Change(due, Timeout.Infinite);
                }
            }
        }
    }
}
