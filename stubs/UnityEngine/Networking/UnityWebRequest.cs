// Stand-in for the Unity engine (UnityEngine.Networking): UnityWebRequest and its handlers (real HTTP).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Sends through Http.Start with a copy of the headers; when the job ends, its response bytes
    /// go into the download handler. isDone, responseCode and error read the job, and status 0
    /// means a network error. Dispose does nothing, unlike Unity, which frees native resources.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        private HttpJob m_Job;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public void SetRequestHeader(string name, string value) { m_Headers.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>The old name of SendWebRequest, kept as the code calls it.</summary>
        public AsyncOperation Send()
        {
            var headers = new List<KeyValuePair<string, string>>(m_Headers);
            if (uploadHandler != null && !headers.Exists(h => h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                headers.Add(new KeyValuePair<string, string>("Content-Type", "application/octet-stream"));
            m_Job = Http.Start(method, url, uploadHandler?.data, headers);
            m_Job.OnDone = () => { if (downloadHandler != null) downloadHandler.m_Data = m_Job.Response; };
            return new Operation(this);
        }

        public bool isDone { get { return m_Job != null && m_Job.Done; } }
        public long responseCode { get { return isDone ? m_Job.Status : 0; } }
        public bool isNetworkError { get { return isDone && m_Job.Status == 0; } }
        public string error { get { return isNetworkError ? m_Job.Error : null; } }

        public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(m_Job.ResponseHeaders) : null; }

        public void Dispose() { }

        private sealed class Operation : AsyncOperation
        {
            private readonly UnityWebRequest m_Request;
            public Operation(UnityWebRequest request) { m_Request = request; }
            public override bool isDone { get { return m_Request.isDone; } }
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }
}
