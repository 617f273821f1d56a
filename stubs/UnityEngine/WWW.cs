// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm (real HTTP; a form posts as application/x-www-form-urlencoded).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpJob m_Job;

        public WWW(string url) { m_Job = Http.Start("GET", url, null, null); }

        public WWW(string url, WWWForm form)
        {
            m_Job = Http.Start("POST", url, form.data, form.headers);
        }

        public bool isDone { get { return m_Job.Done; } }
        public override bool keepWaiting { get { return !m_Job.Done; } }
        public string error { get { return m_Job.Done ? m_Job.Error : null; } }
        public byte[] bytes { get { return m_Job.Done ? m_Job.Response : new byte[0]; } }
        public string text { get { return m_Job.Done ? Encoding.UTF8.GetString(m_Job.Response) : ""; } }

        private AssetBundle m_Bundle;

        /// <summary>No bundle is built from the bytes here: a downloaded bundle is a blank placeholder that holds no
        /// asset (each asset asked of it is reported missing); a failed download has none.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Job.Done && m_Job.Error == null && m_Bundle == null) m_Bundle = new AssetBundle();
                return m_Bundle;
            }
        }

        /// <summary>Fills the texture from the downloaded image (no image is decoded here: only its bytes are checked).</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
            if (texture != null) texture.LoadImage(bytes);
        }

        public void Dispose() { }
    }

    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}
