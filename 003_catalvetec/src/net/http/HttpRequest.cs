/*
 * Wraps one HTTP fetch. Each constructor subscribes the caller's delegate and starts the request
 * at once, so it is already running when the constructor returns. Request builds a fresh
 * HttpStream and HttpResponse, stores the URL and caller state on the response, and chooses a
 * plain or a post call. When the stream reports completion, OnStreamCompleted fills that same
 * response with the body text, or with the error and the cancel flag, and then raises HttpResult.
 * Cancel is passed on to the stream.
 */
using System.IO;

using ca.talvetec.io;
using ca.talvetec.io.events;
using ca.talvetec.io.streams;


using ca.talvetec.xml;

namespace ca.talvetec.net.http
{
	public class HttpRequest
	{
		public delegate void HttpResultDelegate(object sender, HttpResponse response);
		
		// Events
		public event HttpResultDelegate		HttpResult;
		
		// Response object
		HttpResponse			mResponse;

		HttpStream				mStream;
		
		
		private void OnStreamCompleted(object sender, StreamCompleteEventArgs e)
		{
			if (e.State == StreamCompleteState.Completed)
			{
				StreamReader sr = new StreamReader(e.Stream);
				mResponse.Result = sr.ReadToEnd();
				e.Stream.Close();
				
				if (HttpResult != null)
				{
					HttpResult(this, mResponse);
				}
			}
			else
			{
				mResponse.Error = e.Error;
				// Canceled is set only for the Canceled state; any other state that is not
				// Completed reports only its error.
				mResponse.Canceled = (e.State == StreamCompleteState.Canceled);
				
				if (HttpResult != null)
				{
					HttpResult(this, mResponse);
				}
			}
		}
		
		public HttpRequest(HttpResultDelegate httpResultDelegate, string url)
		{
			HttpResult += httpResultDelegate;
			
			Request(url, null, null, null);
		}
		
		public HttpRequest(HttpResultDelegate httpResultDelegate, string url, object state)
		{
			HttpResult += httpResultDelegate;
			
			Request(url, null, null, state);
		}
		
		public HttpRequest(HttpResultDelegate httpResultDelegate, string url, string postData, string postFormat)
		{
			HttpResult += httpResultDelegate;
			
			Request(url, postData, postFormat, null);
		}
		
		public HttpRequest(HttpResultDelegate httpResultDelegate, string url, string postData, string postFormat, object state)
		{
			HttpResult += httpResultDelegate;
			
			Request(url, postData, postFormat, state);
		}
		
		private void Request(string url, string postData, string postFormat, object state)
		{
			mStream = new HttpStream();
			mStream.OnComplete += OnStreamCompleted;
			mResponse = new HttpResponse();
			mResponse.Url = url;
			mResponse.State = state;
			
			// Only a null postData selects the plain call; an empty string still goes through the
			// post overload.
			if (postData == null)
			{
				mStream.GetStream(url);
			}
			else
			{
				mStream.GetStream(url, postData, postFormat);
			}
		}
		
		public void Cancel()
		{
			if (mStream != null)
			{
				mStream.Cancel();
			}
		}
		
	}
}
