using System.Collections.Generic;
using System.Threading;

namespace ca.talvetec.common
{
    /**
     * @brief Runs a set of workers together and raises OnFinished when the last of them is done.
     */
    public class ThreadManager
    {
        public delegate void OnFinishedDelegate(object sender);
        public event OnFinishedDelegate OnFinished;

        /** The workers made by Create. */
        protected List<ThreadWorker> WorkerThread = new List<ThreadWorker>();

        /** Number of workers still running. */
        private int mRunning;

        /**
         * @return The number of workers made by Create.
         */
        public int NumThread
        {
            get { return WorkerThread.Count; }
        }

        private void OnWorkerFinished(object sender)
        {
            if (Interlocked.Decrement(ref mRunning) == 0 && OnFinished != null)
            {
                OnFinished(this);
            }
        }

        /**
         * @brief Adds numThread workers of type T.
         */
        protected void Create<T>(int numThread) where T : ThreadWorker, new()
        {
            for (int i = 0; i < numThread; i++)
            {
                T worker = new T();
                worker.OnFinished += OnWorkerFinished;
                WorkerThread.Add(worker);
            }
        }

        /**
         * @brief Stops and removes every worker.
         */
        protected void Clear()
        {
            foreach (ThreadWorker worker in WorkerThread)
            {
                worker.Stop(true);
                worker.OnFinished -= OnWorkerFinished;
            }
            WorkerThread.Clear();
        }

        public virtual void Start()
        {
            mRunning = WorkerThread.Count;
            foreach (ThreadWorker worker in WorkerThread)
            {
                worker.Start();
            }
        }
    }
}
