// Stand-in for the Unity engine (UnityEngine): the HTTP underneath WWW and UnityWebRequest (HttpClient).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>One request. It is sent at the start of the frame after the one that made it, in the order made,
    /// so a coroutine that yields it resumes on a later frame with the answer, the same way each run.</summary>
    internal sealed class HttpJob
    {
        internal string Method, Url;
        internal byte[] Body;
        internal readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();
        internal bool Done;
        internal Action OnDone;
        internal long Status;
        internal byte[] Response = new byte[0];
        internal string Error;
        internal readonly Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    internal static class Http
    {
        /// <summary>
        /// Each request times out after 60 seconds, whereas UnityWebRequest's own timeout defaults
        /// to 0, which means none.
        /// </summary>
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private static readonly List<HttpJob> s_Pending = new List<HttpJob>();

        internal static HttpJob Start(string method, string url, byte[] body, IEnumerable<KeyValuePair<string, string>> headers)
        {
            var job = new HttpJob { Method = method, Url = url, Body = body };
            if (headers != null) job.Headers.AddRange(headers);
            s_Pending.Add(job);
            return job;
        }

        internal static void Clear() { s_Pending.Clear(); }

        /// <summary>Sends every request made before this frame, one after another, and waits for each answer.</summary>
        internal static void CompletePending()
        {
            if (s_Pending.Count == 0) return;
            HttpJob[] jobs = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (HttpJob job in jobs) Send(job);
        }

        private static void Send(HttpJob job)
        {
            if (job.Url != null && job.Url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = new Uri(job.Url).LocalPath;
                if (System.IO.File.Exists(path)) job.Response = System.IO.File.ReadAllBytes(path);
                else job.Error = "Couldn't open file " + path;
                job.Done = true;
                job.OnDone?.Invoke();
                return;
            }
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod(job.Method), job.Url))
                {
                    if (job.Body != null) msg.Content = new ByteArrayContent(job.Body);
                    foreach (KeyValuePair<string, string> h in job.Headers)
                    {
                        if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (msg.Content != null) msg.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value);
                        }
                        else if (!h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                        {
                            msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    // This blocks until the answer arrives, so the whole frame waits on the
                    // network, whereas in Unity a request runs in the background while frames go
                    // on.
                    using (HttpResponseMessage res = s_Client.SendAsync(msg).GetAwaiter().GetResult())
                    {
                        job.Status = (long)res.StatusCode;
                        job.Response = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        foreach (var h in res.Headers.Concat(res.Content.Headers)) job.ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                        if (!res.IsSuccessStatusCode) job.Error = (int)res.StatusCode + " " + res.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                job.Status = 0;
                job.Error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            job.Done = true;
            job.OnDone?.Invoke();
        }
    }
}
