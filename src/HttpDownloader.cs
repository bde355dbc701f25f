/*
 * Wraps a Unity WWW request with up to two attempts and exposes the result. Download and
 * LoadOrDownload are coroutines that set IsFinished when they end, whether or not they succeeded.
 * Callers then check IsDone, which needs a live request without error, before reading bytes, text
 * or an asset bundle. Each attempt disposes the previous request, and Dispose releases the last
 * one.
 */
using System;
using LuaInterface;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class HttpDownloader : IDisposable
{
    public WWW _www = null;

    private const int TRY_TIMES = 2;
    public bool IsDone
    {
        get
        {
            // False after a failed Download, because that path disposes _www and sets it to null.
            return _www != null && _www.error == null && _www.isDone;
        }
    }

    public float Progress
    {
        get
        {
            return _www != null ? _www.progress : 0f;
        }
    }

    // 下载文件是否完成
    public bool IsFinished
    {
        get;
        private set;
    }

    public IEnumerator Download(string url, bool useTimestamp = false)
    {
        IsFinished = false;
        for (var i = 0; i < TRY_TIMES; ++i)
        {
            if(_www != null) {
                _www.Dispose();
            }
            if (useTimestamp)
            {
                // Appends '?V=' and the current Unix time in seconds, so the URL must not already
                // carry a query string.
                url += _GetWwwDownloadTimestamp();
            }

            _www = new WWW(url);
            yield return _www;

            if (!string.IsNullOrEmpty(_www.error))
            {
                Debug.LogError(string.Format("error: {0} while downloading {1}", _www.error, url));
            }
            if (_www.isDone && _www.progress != 1f)
            {
                Debug.Log(string.Format("isDone is true, but progress is {0} while downloading {1}", _www.progress, url));
            }
            // The loop stops at the first attempt whose request reports done; errors are only
            // logged.
            if (_www.isDone)
                break;
        }        
        // Only a request still not done after both attempts is dropped here; one that finished
        // with an error stays, and IsDone reports false for it.
        if (!_www.isDone)
        {
            Debug.LogError("从 " + _www.url + " 下载失败！");
            _www.Dispose();
            _www = null;
        }
        IsFinished = true;
    }

    public IEnumerator Download(string url, byte[] postData)
    {
        IsFinished = false;
        for (var i = 0; i < TRY_TIMES; ++i)
        {
            if(_www != null) {
                _www.Dispose();
            }
            _www = new WWW(url + _GetWwwDownloadTimestamp(), postData);
            yield return _www;
            if (_www.isDone)
                break;
        }
        if (!_www.isDone)
        {
            Debug.LogError("从 " + _www.url + " 下载失败！");
            _www.Dispose();
            _www = null;
        }
        IsFinished = true;
    }

    private string _GetWwwDownloadTimestamp()
    {
        TimeSpan toNow = DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
        int timestamp = Convert.ToInt32(toNow.TotalSeconds);
        return "?V=" + timestamp;
    }

    public IEnumerator LoadOrDownload(string url, int version)
    {
        IsFinished = false;
        for (var i = 0; i < TRY_TIMES; ++i)
        {
            if (_www != null)
            {
                _www.Dispose();
            }
            // Served from Unity's cache when the url and version match a cached bundle; otherwise
            // it is downloaded and cached.
            _www = WWW.LoadFromCacheOrDownload(url, version);
            yield return _www;
            if (_www != null && _www.error != null && _www.error.Length > 0)
            {
                Debug.LogWarning(string.Format("{0}: {1}", url, _www.error));
            }
            // Unlike Download, a failed request here is kept rather than disposed.
            if (_www.isDone) break;
        }
        IsFinished = true;
    }

    public AssetBundle GetDataAsAssetBundle()
    {
        if (!IsDone)
            return null;
        return _www.assetBundle;
    }

    public byte[] GetDataAsBytes()
    {
        if (!IsDone)
            return null;
        return _www.bytes;
    }

    public string GetDataAsText()
    {
        if (!IsDone)
            return string.Empty;
        return _www.text;
    }

    public void Dispose()
    {
        if (_www != null)
        {
            _www.Dispose();
        }
    }
}
