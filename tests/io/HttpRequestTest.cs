/*
 * Drives HttpRequest against TestHttpServer on the loopback address and checks the HttpResponse
 * passed to the callback. A GET and a POST return text, a 404 returns an error, and a request
 * cancelled before the slow answer returns a cancel flag.
 */
namespace ca.talvetec.tests.io
{
    using System.Threading;
    using ca.talvetec.net.http;
    using Xunit;

    public class HttpRequestTest
    {
        /// <summary>
        /// The caller's lambda builds the request around the callback that Wait supplies, so the
        /// request starts already wired to it. Wait then blocks on the event and returns whatever
        /// the callback received. The cancel option calls Cancel straight after construction.
        /// </summary>
        private static HttpResponse Wait(System.Func<HttpRequest.HttpResultDelegate, HttpRequest> start, bool cancel = false)
        {
            HttpResponse result = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            HttpRequest request = start((sender, response) => { result = response; done.Set(); });
            if (cancel)
                request.Cancel();
            // The slow path answers only after 10 s, so in the cancel test the callback has to
            // come from cancelling itself to arrive within this wait.
            Assert.True(done.Wait(10000));
            return result;
        }

        [Fact]
        public void GetsAndPostsText()
        {
            using (TestHttpServer server = new TestHttpServer())
            {
                HttpResponse get = Wait(callback => new HttpRequest(callback, server.Url + "scores", "state"));
                Assert.Equal("get:/scores", get.Result);
                // The third constructor argument is handed back unchanged as State.
                Assert.Equal("state", get.State);
                Assert.Null(get.Error);

                // The fourth argument is sent as the content type, and the server echoes it in
                // front of the body.
                HttpResponse post = Wait(callback => new HttpRequest(callback, server.Url + "scores", "name=robin&score=9", "application/x-www-form-urlencoded"));
                Assert.Equal("post:application/x-www-form-urlencoded:name=robin&score=9", post.Result);
            }
        }

        [Fact]
        public void ReportsAnErrorStatusAsAFailure()
        {
            using (TestHttpServer server = new TestHttpServer())
            {
                HttpResponse response = Wait(callback => new HttpRequest(callback, server.Url + "missing"));
                // A 404 gives no Result but does give an Error, while Canceled stays false, so
                // failure and cancel can be told apart.
                Assert.Null(response.Result);
                Assert.NotNull(response.Error);
                Assert.False(response.Canceled);
            }
        }

        [Fact]
        public void ReportsACanceledRequest()
        {
            using (TestHttpServer server = new TestHttpServer())
            {
                HttpResponse response = Wait(callback => new HttpRequest(callback, server.Url + "slow"), true);
                Assert.True(response.Canceled);
                Assert.Null(response.Result);
            }
        }
    }
}
