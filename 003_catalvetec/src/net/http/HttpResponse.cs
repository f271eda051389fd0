/*
 * Carries one HTTP request's outcome: its URL, result text, error, cancellation and caller state.
 */
using System;

namespace ca.talvetec.net.http
{
    public class HttpResponse
    {
        public string Url;
        public string Result;
        public Exception Error;
        public bool Canceled;
        public object State;
    }
}
