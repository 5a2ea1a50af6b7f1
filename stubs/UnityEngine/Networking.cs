// Stand-in for the Unity engine (UnityEngine): the engine stand-in's legacy web requests — WWW and WWWForm.
// Unity's documented behaviour, only what the game calls. The requests are real: HTTP GET, or POST of the
// form's fields as application/x-www-form-urlencoded, made in the background (10 s timeout). A coroutine that
// yields a WWW resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>The fields of a form to POST.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    /// <summary>
    /// Starts its request when made. Until done, text is "" and error null. Once done, error is null on success,
    /// else what went wrong: an HTTP status outside 2xx as "404 Not Found" (text keeps the body), or why no
    /// answer came ("Cannot connect to destination host", "Cannot resolve destination host", "Request timeout").
    /// </summary>
    public class WWW : IPending, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static int inFlight;

        private volatile bool done;
        private byte[] body = new byte[0];
        private string failure;

        /// <summary>How many requests have not finished yet.</summary>
        internal static int InFlight { get { return Volatile.Read(ref inFlight); } }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, new Uri(url, UriKind.Absolute));
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException)
            {
                Finish(null, "Malformed URL: " + url);
                return;
            }
            if (form != null) { request.Content = new FormUrlEncodedContent(form.fields); }
            Interlocked.Increment(ref inFlight);
            Task.Run(() => Send(request));
        }

        public string url { get; }
        public string error { get { return done ? failure : null; } }

        public string text
        {
            get
            {
                if (!done) { return ""; }
                string s = Encoding.UTF8.GetString(body);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        bool IPending.Done { get { return done; } }

        public void Dispose() { }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    byte[] content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    int status = (int)response.StatusCode;
                    Finish(content, status >= 200 && status < 300 ? null : status + " " + response.ReasonPhrase);
                }
            }
            catch (TaskCanceledException)
            {
                Finish(null, "Request timeout");
            }
            catch (HttpRequestException e)
            {
                SocketException socket = e.InnerException as SocketException;
                if (socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.NoData || socket.SocketErrorCode == SocketError.TryAgain))
                {
                    Finish(null, "Cannot resolve destination host");
                }
                else
                {
                    Finish(null, "Cannot connect to destination host" + (socket != null ? " (" + socket.Message + ")" : e.Message.Length > 0 ? " (" + e.Message + ")" : ""));
                }
            }
            catch (Exception e)
            {
                Finish(null, e.Message);
            }
            finally
            {
                request.Dispose();
                Interlocked.Decrement(ref inFlight);
            }
        }

        private void Finish(byte[] content, string message)
        {
            body = content ?? new byte[0];
            failure = message;
            done = true;
        }
    }
}
