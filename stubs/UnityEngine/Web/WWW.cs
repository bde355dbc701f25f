// Stand-in for UnityEngine.WWW: a GET, or a POST when data or a form is given, done for real over
// HTTP (or file://) on a worker thread; yield it in a coroutine to wait. error is null on success,
// the status line ("404 Not Found") for an HTTP error, else the transport failure.
// LoadFromCacheOrDownload keeps downloaded bundles under <data folder>/UnityCache (see Caching).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_Url;
        HttpJob m_Job;
        byte[] m_CachedBytes;           // served from the bundle cache
        string m_CacheFile;             // where a successful download is cached
        AssetBundle m_Bundle;
        bool m_BundleLoaded;
        bool m_CacheWritten;
        bool m_Disposed;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            Dictionary<string, string> h = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            if (postData != null && !h.ContainsKey("Content-Type")) h["Content-Type"] = "application/x-www-form-urlencoded";
            m_Job = new HttpJob(url, postData != null ? "POST" : "GET", postData, h, 0);
            m_Job.Start();
        }

        WWW(byte[] cached, string url)
        {
            m_Url = url;
            m_CachedBytes = cached;
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return LoadFromCacheOrDownload(url, version, 0); }

        /// <summary>
        /// crc is ignored, so a cached or downloaded bundle is never checked against it. Unity
        /// fails the load on a mismatch when crc is non-zero.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
        {
            string file = Caching.FileFor(url, version);
            if (File.Exists(file)) return new WWW(File.ReadAllBytes(file), url);
            WWW www = new WWW(url);
            www.m_CacheFile = file;
            return www;
        }


        public override bool keepWaiting { get { return !isDone; } }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_CachedBytes != null || m_Job.Done; } }
        public float progress { get { return m_CachedBytes != null ? 1f : m_Job.DownloadProgress; } }

        public string error
        {
            get
            {
                if (m_CachedBytes != null || !m_Job.Done) return null;
                if (m_Job.Error != null) return m_Job.Error;
                if (m_Job.Status >= 400) return m_Job.Status + " " + m_Job.StatusText;
                return null;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (m_CachedBytes != null) return m_CachedBytes;
                if (!m_Job.Done) return new byte[0];
                // The download reaches the cache only when bytes, text or assetBundle is read
                // after the request is done. Unity caches the bundle as soon as the download
                // finishes.
                StoreInCache();
                return m_Job.Data;
            }
        }

        public string text
        {
            get
            {
                if (!isDone) return "";
                return new TextAsset("", bytes).text;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_BundleLoaded && isDone && error == null)
                {
                    m_BundleLoaded = true;
                    m_Bundle = AssetBundle.LoadFromMemory(bytes);
                }
                return m_Bundle;
            }
        }

        void StoreInCache()
        {
            if (m_CacheFile == null || m_CacheWritten || error != null) return;
            m_CacheWritten = true;
            Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
            File.WriteAllBytes(m_CacheFile, m_Job.Data);
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (m_Job != null && !m_Job.Done) m_Job.Abort();
        }
    }
}
