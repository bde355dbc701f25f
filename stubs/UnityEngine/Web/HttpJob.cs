// Part of the engine stand-in: one HTTP (or file://) request run on a worker thread with
// System.Net.HttpWebRequest, for WWW and UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine
{
    internal sealed class HttpJob
    {
        public readonly string Url;
        public readonly string Method;
        public readonly byte[] Body;
        public readonly Dictionary<string, string> Headers;
        public readonly int TimeoutSeconds;

        // Results, written by the worker and read by the main thread.
        public volatile bool Done;
        public volatile string Error;           // transport failure (no response), else null
        public long Status;
        public string StatusText = "";
        public Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Data = new byte[0];
        long m_Received;
        long m_Expected = -1;
        HttpWebRequest m_Request;
        volatile bool m_Aborted;

        static int s_InFlight;
        static readonly AutoResetEvent s_Finished = new AutoResetEvent(false);

        // Requests still running; EngineLoop waits for them a little in simulated time (see WaitForNetwork).
        internal static int InFlight { get { return Volatile.Read(ref s_InFlight); } }

        // Blocks up to the given milliseconds or until a request finishes.
        internal static void WaitForNetwork(int milliseconds)
        {
            if (InFlight > 0) s_Finished.WaitOne(milliseconds);
        }

        static HttpJob()
        {
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.DefaultConnectionLimit = 16;
        }

        public HttpJob(string url, string method, byte[] body, Dictionary<string, string> headers, int timeoutSeconds)
        {
            Url = url;
            Method = method;
            Body = body;
            Headers = headers ?? new Dictionary<string, string>();
            TimeoutSeconds = timeoutSeconds;
        }

        public long Received { get { return Interlocked.Read(ref m_Received); } }

        public float DownloadProgress
        {
            get
            {
                if (Done) return 1f;
                long expected = Interlocked.Read(ref m_Expected);
                return expected > 0 ? Mathf.Clamp01((float)Received / expected) : 0f;
            }
        }

        public void Start()
        {
            Interlocked.Increment(ref s_InFlight);
            Thread t = new Thread(Run);
            t.IsBackground = true;
            t.Name = "HttpJob";
            t.Start();
        }

        public void Abort()
        {
            m_Aborted = true;
            HttpWebRequest r = m_Request;
            if (r != null)
            {
                try
                {
                    r.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        void Run()
        {
            try
            {
                Uri uri = new Uri(Url);
                if (uri.IsFile) ReadFile(uri.LocalPath);
                else Send(uri);
            }
            catch (UriFormatException)
            {
                Error = "Malformed URL";
            }
            catch (Exception e)
            {
                if (Error == null) Error = m_Aborted ? "Request aborted" : e.Message;
            }
            finally
            {
                Done = true;
                Interlocked.Decrement(ref s_InFlight);
                s_Finished.Set();
            }
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path))
            {
                Error = "Cannot connect to destination host";
                return;
            }
            Data = File.ReadAllBytes(path);
            Interlocked.Exchange(ref m_Received, Data.Length);
            Status = 0;
        }

        void Send(Uri uri)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
            m_Request = req;
            req.Method = Method;
            if (uri.IsLoopback) req.Proxy = null;
            // When TimeoutSeconds is 0, no timeout is set, so HttpWebRequest's default Timeout of
            // 100 seconds still applies. In Unity, a timeout of 0 means the request has no time
            // limit.
            if (TimeoutSeconds > 0)
            {
                req.Timeout = TimeoutSeconds * 1000;
                req.ReadWriteTimeout = TimeoutSeconds * 1000;
            }
            foreach (KeyValuePair<string, string> h in Headers)
            {
                switch (h.Key.ToLowerInvariant())
                {
                    case "content-type": req.ContentType = h.Value; break;
                    case "user-agent": req.UserAgent = h.Value; break;
                    case "accept": req.Accept = h.Value; break;
                    case "referer": req.Referer = h.Value; break;
                    // These headers are dropped without a word, so a caller never learns that its
                    // value went unused. Unity's SetRequestHeader rejects such system-set headers
                    // with an exception instead.
                    case "content-length":
                    case "host":
                    case "connection":
                    case "expect":
                        break;
                    default: req.Headers[h.Key] = h.Value; break;
                }
            }
            HttpWebResponse resp;
            try
            {
                if (Body != null && Method != "GET" && Method != "HEAD")
                {
                    req.ContentLength = Body.Length;
                    using (Stream s = req.GetRequestStream())
                    {
                        s.Write(Body, 0, Body.Length);
                    }
                }
                resp = (HttpWebResponse)req.GetResponse();
            }
            catch (WebException e)
            {
                resp = e.Response as HttpWebResponse;
                if (resp == null)
                {
                    Error = Describe(e);
                    return;
                }
            }
            using (resp)
            {
                Status = (long)resp.StatusCode;
                StatusText = resp.StatusDescription ?? "";
                Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string key in resp.Headers.AllKeys) headers[key] = resp.Headers[key];
                ResponseHeaders = headers;
                Interlocked.Exchange(ref m_Expected, resp.ContentLength);
                MemoryStream ms = new MemoryStream();
                using (Stream s = resp.GetResponseStream())
                {
                    byte[] buf = new byte[16384];
                    int n;
                    while ((n = s.Read(buf, 0, buf.Length)) > 0)
                    {
                        ms.Write(buf, 0, n);
                        Interlocked.Add(ref m_Received, n);
                    }
                }
                Data = ms.ToArray();
            }
        }

        string Describe(WebException e)
        {
            if (m_Aborted) return "Request aborted";
            switch (e.Status)
            {
                case WebExceptionStatus.NameResolutionFailure: return "Cannot resolve destination host";
                case WebExceptionStatus.ConnectFailure: return "Cannot connect to destination host";
                case WebExceptionStatus.Timeout: return "Request timeout";
                default: return e.Message;
            }
        }
    }
}
