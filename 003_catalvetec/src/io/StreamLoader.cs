/*
 * Finds a stream for a path and reports it through OnComplete. Open tries an embedded resource,
 * then isolated storage, then the local file system, and returns the first stream found or null.
 * Load raises OnComplete at once when Open succeeds; otherwise it can fall back to an HttpStream,
 * whose completion is forwarded with this loader as sender, so handlers can cast the sender to
 * StreamLoader.
 */
using System;
using System.IO;
using ca.talvetec.io.events;
using ca.talvetec.io.storage;
using ca.talvetec.io.streams;
using ca.talvetec.net.http;

namespace ca.talvetec.io
{
    public class StreamLoader
    {
        /// <summary>
        /// Carries Completed or Failed. A local hit fires it before Load returns; an HTTP result
        /// arrives whenever HttpStream raises its own event.
        /// </summary>
        public event EventHandler<StreamCompleteEventArgs> OnComplete;
		
		/// <summary>
		/// Unsubscribes first so later events from the same HttpStream no longer reach this loader,
		/// then re-raises with this loader as sender.
		/// </summary>
		void OnHttpCompleted(object sender, StreamCompleteEventArgs e)
		{
			((HttpStream)sender).OnComplete -= this.OnHttpCompleted;
			if (OnComplete != null)
				OnComplete(this, e);
		}
		
        /// <summary>
        /// The HTTP fallback is on by default.
        /// </summary>
        public void Load(string path)
        {
            Load(path,true);
        }

        public void Load(string path, bool useHttp)
        {
            Stream stream = Open(path);
            if (stream != null)
            {
                if (OnComplete != null)
                {
                    StreamCompleteEventArgs e = new StreamCompleteEventArgs();
                    e.State = StreamCompleteState.Completed;
                    e.Path = path;
					e.Stream = stream;
					e.Length = stream.Length;
					OnComplete(this, e);
                }
            }
            else if (useHttp)
            {
            	HttpStream http = new HttpStream();
				// The handler is attached before GetStream, so the result is forwarded however
				// soon HttpStream raises it.
				http.OnComplete += this.OnHttpCompleted;
            	try
            	{
            		http.GetStream(path);
            	}
            	catch
            	{
            		// The path as given threw, so it is retried once as an absolute URL from
            		// HttpUtil; Failed is reported only if that also throws.
            		try
            		{
            			http.GetStream(HttpUtil.GetAbsoluteUrl(path));
            		}
            		catch
            		{
						if (OnComplete != null)
						{
							StreamCompleteEventArgs e = new StreamCompleteEventArgs();
							e.State = StreamCompleteState.Failed;
							e.Path = path;
							OnComplete(this, e);
						}
            		}
            	}
            }
            else
            {
				if (OnComplete != null)
				{
					StreamCompleteEventArgs e = new StreamCompleteEventArgs();
					e.State = StreamCompleteState.Failed;
					e.Path = path;
					OnComplete(this, e);
				}
            }
        }

        public static Stream Open(string path)
        {
            Stream stream = ResourceStream.GetStream(path);
            if (stream != null)
                return stream;
            
            IsolatedStorage iso = new IsolatedStorage();
            stream = iso.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            if (stream != null)
                return stream;
            // A FileStream that cannot be opened throws; the exception is swallowed so a miss
            // yields null.
            try
            {
                stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);        
            }
            catch
            { }
            if (stream != null)
                return stream;
            
            return null;            
        }

        public static Stream Create(string path, bool create)
        {
            IsolatedStorage iso = new IsolatedStorage();
            // True creates or truncates the file for read-write; false opens it write-only for
            // appending at its end.
            if (create)
                return iso.OpenFile(path, FileMode.Create, FileAccess.ReadWrite);
            else
                return iso.OpenFile(path, FileMode.Append, FileAccess.Write);
        }
    }
}
