/*
 * Serves HTTP on the loopback address for the io tests. The constructor picks a free port, starts
 * an HttpListener and runs Serve on the thread pool. Serve accepts requests in a loop and hands
 * each one to Answer on its own task, so the slow path does not hold up other requests. Dispose
 * closes the listener, which ends the loop.
 */
namespace ca.talvetec.tests.io
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// A small HTTP server on 127.0.0.1 for the tests: GET /missing answers 404, GET /slow answers
    /// after 10 s, any other GET answers "get:" + path, and POST answers "post:" + content type +
    /// ":" + body.
    /// </summary>
    public sealed class TestHttpServer : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();

        public string Url { get; private set; }

        public TestHttpServer()
        {
            // Binding port 0 lets the system choose a free port. The probe is stopped at once so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port + "/";
            // HttpListener prefixes must end with '/', which Url does.
            mListener.Prefixes.Add(Url);
            mListener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            // IsListening turns false once Dispose has closed the listener.
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await mListener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws after the listener is closed, and returning here ends
                    // Serve without an error.
                    return;
                }

                // The answer task is not awaited, so the loop goes back to accepting at once.
                _ = Task.Run(() => Answer(context));
            }
        }

        private static async Task Answer(HttpListenerContext context)
        {
            try
            {
                HttpListenerRequest request = context.Request;
                string text;
                // POST is checked first, so a POST to /missing or /slow is still echoed.
                if (request.HttpMethod == "POST")
                {
                    using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        text = "post:" + request.ContentType + ":" + reader.ReadToEnd();
                }
                else if (request.Url.AbsolutePath == "/missing")
                {
                    // A 404 is sent with an empty body.
                    context.Response.StatusCode = 404;
                    text = "";
                }
                else if (request.Url.AbsolutePath == "/slow")
                {
                    // The 10-second delay gives a client time to cancel before any answer arrives.
                    await Task.Delay(10000);
                    text = "late";
                }
                else
                {
                    text = "get:" + request.Url.AbsolutePath;
                }

                byte[] body = Encoding.UTF8.GetBytes(text);
                // The length is set before writing, as the response headers go out with the first
                // body bytes.
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                // Close finishes the response and ends the exchange with the client.
                context.Response.Close();
            }
            catch (Exception)
            {
                // The client went away or the server was closed.
            }
        }

        public void Dispose()
        {
            mListener.Close();
        }
    }
}
