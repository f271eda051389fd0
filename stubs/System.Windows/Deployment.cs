// Stands in for Silverlight's System.Windows.Deployment: the running application's deployment, which
// here only carries the dispatcher that Deployment.Current.Dispatcher gives.
using System.Windows.Threading;

namespace System.Windows
{
    public class Deployment
    {
        private static readonly Deployment mCurrent = new Deployment();
        private readonly Dispatcher mDispatcher = new Dispatcher();

        public static Deployment Current
        {
            get { return mCurrent; }
        }

        public Dispatcher Dispatcher
        {
            get { return mDispatcher; }
        }
    }
}
