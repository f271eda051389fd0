// Stands in for Silverlight's System.Windows.Threading.Dispatcher. A desktop or test process has no
// Silverlight UI thread, so the dispatcher runs its own thread: BeginInvoke queues work to it, the
// work runs there one item at a time in order, and CheckAccess is true only on that thread.
using System.Collections.Concurrent;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        private readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
        private readonly Thread mThread;

        public Dispatcher()
        {
            mThread = new Thread(Run);
            mThread.IsBackground = true;
            mThread.Name = "Dispatcher";
            mThread.Start();
        }

        private void Run()
        {
            foreach (Action action in mQueue.GetConsumingEnumerable())
            {
                action();
            }
        }

        public bool CheckAccess()
        {
            return Thread.CurrentThread == mThread;
        }

        public void BeginInvoke(Action a)
        {
            mQueue.Add(a);
        }
    }
}
