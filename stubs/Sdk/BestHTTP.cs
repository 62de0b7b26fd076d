// Stand-in for BestHTTP (HTTPRequest, HTTPResponse): real HTTP over HttpClient, game hosts sent to Stubs.LocalServer, callbacks on the main loop.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Stubs;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public string Message { get; internal set; }
        public byte[] Data { get; internal set; }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
        public string DataAsText { get { return Data == null ? string.Empty : Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        public Uri Uri { get; private set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPRequestStates State { get; private set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            Callback = callback;
            State = HTTPRequestStates.Initial;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Processing;
            string url = LocalServer.Rewrite(Uri.ToString());
            HTTPRequestStates state = HTTPRequestStates.Processing;
            HTTPResponse resp = null;
            Exception error = null;
            // Always issues a GET through one shared HttpClient to the LocalServer-rewritten URL,
            // unlike the real HTTPRequest, which sends its set method to the given host; any
            // cancellation, the 60-second timeout included, ends as TimedOut, other failures as
            // Error, both with a null response.
            Task task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage m = await client.GetAsync(url).ConfigureAwait(false))
                    {
                        resp = new HTTPResponse { StatusCode = (int)m.StatusCode, Message = m.ReasonPhrase ?? string.Empty };
                        resp.Data = await m.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                    state = HTTPRequestStates.Finished;
                }
                catch (TaskCanceledException e) { state = HTTPRequestStates.TimedOut; error = e; resp = null; }
                catch (Exception e) { state = HTTPRequestStates.Error; error = e; resp = null; }
            });
            SdkPump.PostAfter(task, () =>
            {
                State = state;
                Response = resp;
                Exception = error;
                if (Callback != null) Callback(this, resp);
            });
            return this;
        }
    }
}
