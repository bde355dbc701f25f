// Stand-in for UnityEngine.Networking.UnityWebRequest and its handlers: real HTTP (or file://) on a
// worker thread. Post(url, string) URL-encodes the whole string and sends it as
// application/x-www-form-urlencoded, as Unity does.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }

        internal override bool Poll() { return webRequest.isDone; }

        public override float progress { get { return webRequest.downloadProgress; } }
    }

    public abstract class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        internal bool m_Done;
        internal UnityWebRequest m_Request;

        public bool isDone
        {
            get
            {
                if (m_Request != null) m_Request.Collect();
                return m_Done;
            }
        }

        public byte[] data { get { return GetData(); } }
        public string text { get { return GetText(); } }

        protected virtual byte[] GetData()
        {
            if (m_Request != null) m_Request.Collect();
            return m_Data;
        }

        protected virtual string GetText()
        {
            byte[] d = GetData();
            return d == null ? "" : new TextAsset("", d).text;
        }

        public virtual void Dispose() { m_Data = null; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public abstract class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }

        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequest : IDisposable
    {
        const string kHttpVerbGET = "GET";
        const string kHttpVerbPOST = "POST";
        const string kHttpVerbPUT = "PUT";

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        HttpJob m_Job;
        UnityWebRequestAsyncOperation m_Operation;
        bool m_Aborted;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
            {
                r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WebEncoding.UrlEncode(postData)));
                r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            }
            return r;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
            r.uploadHandler = new UploadHandlerRaw(formData.data);
            foreach (KeyValuePair<string, string> h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            return r;
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        }

        public static UnityWebRequest Put(string uri, string bodyData)
        {
            return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return m_Aborted || (m_Job != null && m_Job.Done); } }
        public bool isNetworkError { get { return isDone && (m_Aborted || m_Job.Error != null); } }
        public bool isHttpError { get { return isDone && !isNetworkError && responseCode >= 400; } }

        [Obsolete("UnityWebRequest.isError has been renamed to isNetworkError for clarity.")]
        public bool isError { get { return isNetworkError; } }

        public string error
        {
            get
            {
                if (!isDone) return null;
                if (m_Aborted) return "Request aborted";
                if (m_Job.Error != null) return m_Job.Error;
                if (m_Job.Status >= 400) return "HTTP/1.1 " + m_Job.Status + " " + m_Job.StatusText;
                return null;
            }
        }

        public long responseCode { get { return m_Job != null && m_Job.Done && m_Job.Error == null ? m_Job.Status : 0; } }
        public float downloadProgress { get { return m_Job == null ? -1f : m_Job.DownloadProgress; } }
        public ulong downloadedBytes { get { return m_Job == null ? 0UL : (ulong)m_Job.Received; } }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public string GetResponseHeader(string name)
        {
            if (!isDone || m_Job == null) return null;
            string v;
            return m_Job.ResponseHeaders.TryGetValue(name, out v) ? v : null;
        }

        [Obsolete("Use SendWebRequest. It returns a UnityWebRequestAsyncOperation which contains a reference to the WebRequest object.")]
        public UnityWebRequestAsyncOperation Send() { return SendWebRequest(); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send logs an error and hands back the first operation, so the request goes
            // on as before. Unity throws an InvalidOperationException here instead.
            if (m_Operation != null)
            {
                Debug.LogError("UnityWebRequest has already been sent; cannot begin a request more than once");
                return m_Operation;
            }
            Dictionary<string, string> headers = new Dictionary<string, string>(m_Headers);
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
            {
                headers["Content-Type"] = uploadHandler.contentType;
            }
            m_Job = new HttpJob(url, method, body, headers, timeout);
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Operation.webRequest = this;
            if (downloadHandler != null) downloadHandler.m_Request = this;
            m_Job.Start();
            EngineLoop.Track(m_Operation);
            return m_Operation;
        }

        // The download handler gets the body when the request is seen to be done.
        internal void Collect()
        {
            if (downloadHandler != null && !downloadHandler.m_Done && m_Job != null && m_Job.Done)
            {
                downloadHandler.m_Data = m_Job.Data;
                downloadHandler.m_Done = true;
            }
        }

        public void Abort()
        {
            if (m_Job != null && !m_Job.Done)
            {
                m_Aborted = true;
                m_Job.Abort();
            }
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }
    }
}
