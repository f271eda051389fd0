using System;
using System.IO;

namespace ca.talvetec.io.events
{
    /*
     * Tells how a stream request ended: the path that was asked for, the opened stream and its
     * length when State is Completed, and the exception when it failed.
     */
    public class StreamCompleteEventArgs : EventArgs
    {
        public StreamCompleteState State;
        public String Path;
        public Stream Stream;
        public long Length;
        public Exception Error;
    }
}
