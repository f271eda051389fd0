using System.Collections.Generic;
using System.Diagnostics;

namespace ca.talvetec.common
{
    /**
     * @brief A timer pumped by the frame loop: SigTimer, called once a frame, raises OnTimer on every
     * started timer whose interval has passed since it last fired. An interval of 0 fires every frame.
     */
    public class Timer
    {
        public delegate void OnTimerDelegate();
        public event OnTimerDelegate OnTimer;

        /** Clock shared by every timer. */
        private static readonly Stopwatch mClock = Stopwatch.StartNew();

        /** The started timers. */
        private static readonly List<Timer> mTimers = new List<Timer>();

        private double mInterval;
        private double mLastTime;
        private bool mEnabled;

        /**
         * @return Seconds since the program started.
         */
        public static double GetTime()
        {
            return mClock.Elapsed.TotalSeconds;
        }

        /**
         * @brief Fires every started timer that is due.
         */
        public static void SigTimer()
        {
            Timer[] timers;
            lock (mTimers)
            {
                timers = mTimers.ToArray();
            }

            double time = GetTime();
            foreach (Timer timer in timers)
            {
                if (timer.mEnabled && time - timer.mLastTime >= timer.mInterval)
                {
                    timer.mLastTime = time;
                    if (timer.OnTimer != null)
                    {
                        timer.OnTimer();
                    }
                }
            }
        }

        /**
         * @param seconds Time between two OnTimer events.
         */
        public void SetInterval(double seconds)
        {
            mInterval = seconds;
        }

        public double GetInterval()
        {
            return mInterval;
        }

        public void Start()
        {
            mLastTime = GetTime();
            mEnabled = true;
            lock (mTimers)
            {
                if (!mTimers.Contains(this))
                {
                    mTimers.Add(this);
                }
            }
        }

        public void Stop()
        {
            mEnabled = false;
            lock (mTimers)
            {
                mTimers.Remove(this);
            }
        }

        public bool IsEnabled()
        {
            return mEnabled;
        }
    }
}
