/*
 * Event data carrying a resource's path, completion state, bytes and any error.
 */
using System;
using ca.talvetec.io;

namespace ca.talvetec.io.events
{
    public class ResourceCompleteEventArgs : EventArgs
    {
        public StreamCompleteState State;
        public String Path;
        public Byte[] Stream;
        public Exception Error;
    }
}
