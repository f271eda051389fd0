using System.Threading;

namespace ca.talvetec.common
{
    /**
     * @brief Runs its Run method on a thread of its own. A subclass overrides Run and calls base.Run()
     * when its work is done, which ends the worker and raises OnFinished.
     */
    public class ThreadWorker
    {
        public delegate void OnFinishedDelegate(object sender);
        public event OnFinishedDelegate OnFinished;

        private Thread mThread;
        private volatile bool mIsRunning;

        /**
         * @return True from Start until the work is done or Stop is called.
         */
        protected bool IsRunning
        {
            get { return mIsRunning; }
        }

        /**
         * @brief Marks the work done and raises OnFinished.
         */
        protected virtual void Run()
        {
            mIsRunning = false;
            if (OnFinished != null)
            {
                OnFinished(this);
            }
        }

        public virtual void Start()
        {
            mIsRunning = true;
            mThread = new Thread(Run);
            mThread.IsBackground = true;
            mThread.Start();
        }

        /**
         * @brief Starts the work without a thread of its own: Run is called once by the frame loop, at
         * the next Timer.SigTimer, unless Stop comes first. For work that must stay on the game thread.
         */
        protected void StartOnTimer()
        {
            mIsRunning = true;
            Timer timer = new Timer();
            timer.SetInterval(0);
            timer.OnTimer += delegate()
            {
                timer.Stop();
                if (mIsRunning)
                {
                    Run();
                }
            };
            timer.Start();
        }

        /**
         * @param wait Whether to wait for the thread to end.
         */
        public void Stop(bool wait)
        {
            mIsRunning = false;
            if (wait && mThread != null && mThread != Thread.CurrentThread)
            {
                mThread.Join();
            }
        }
    }
}
