/*
 * Each GetStream call builds an HttpRequestMessage, validates the url on the caller's thread and
 * hands the request to Send. Send runs without being awaited and reports the outcome only through
 * OnComplete, on whatever thread the continuation runs. One static HttpClient serves every
 * instance, and mCancel holds the token source of the latest request only, so Cancel reaches just
 * that one.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using ca.talvetec.io.events;

namespace ca.talvetec.io.streams
{
    /*
     * Fetches an http(s) url in the background and raises OnComplete with the whole body as a
     * stream (Completed), with the error (Failed) or after Cancel (Canceled). GetStream throws at
     * once for a url that is not an absolute http or https address.
     */
    public class HttpStream
    {
        private static readonly HttpClient mClient = new HttpClient();

        private CancellationTokenSource mCancel;

        public event EventHandler<StreamCompleteEventArgs> OnComplete;

        public void GetStream(string url)
        {
            Send(url, new HttpRequestMessage(HttpMethod.Get, GetUri(url)));
        }

        public void GetStream(string url, string postData, string postFormat)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, GetUri(url));
            request.Content = new StringContent(postData, Encoding.UTF8);
            // MediaTypeHeaderValue.Parse throws on the caller's thread for a malformed format,
            // before anything is sent.
            if (!string.IsNullOrEmpty(postFormat))
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(postFormat);
            Send(url, request);
        }

        public void Cancel()
        {
            CancellationTokenSource cancel = mCancel;
            if (cancel != null)
                cancel.Cancel();
        }

        private static Uri GetUri(string url)
        {
            Uri uri = new Uri(url, UriKind.Absolute);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                throw new NotSupportedException("Not an http address: " + url);
            return uri;
        }

        private async void Send(string url, HttpRequestMessage request)
        {
            CancellationTokenSource cancel = new CancellationTokenSource();
            mCancel = cancel;

            StreamCompleteEventArgs e = new StreamCompleteEventArgs();
            e.Path = url;
            try
            {
                using (HttpResponseMessage response = await mClient.SendAsync(request, cancel.Token))
                {
                    // A status outside 2xx throws here and is reported as Failed.
                    response.EnsureSuccessStatusCode();
                    MemoryStream body = new MemoryStream();
                    await response.Content.CopyToAsync(body, cancel.Token);
                    // The body is rewound so the handler reads it from its first byte.
                    body.Position = 0;

                    e.State = StreamCompleteState.Completed;
                    e.Stream = body;
                    e.Length = body.Length;
                }
            }
            catch (OperationCanceledException error) when (cancel.IsCancellationRequested)
            {
                // The filter accepts only a cancellation of this request's own token. Any other
                // OperationCanceledException, such as an HttpClient timeout, is reported as
                // Failed.
                e.State = StreamCompleteState.Canceled;
                e.Error = error;
            }
            catch (Exception error)
            {
                e.State = StreamCompleteState.Failed;
                e.Error = error;
            }
            finally
            {
                // The request is disposed on every path, while the body stream passes to the
                // handler.
                request.Dispose();
            }

            // OnComplete is raised outside the try, so an exception thrown by a handler is not
            // reported as Failed.
            if (OnComplete != null)
                OnComplete(this, e);
        }
    }
}
