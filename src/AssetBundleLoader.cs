/*
 * Opens one asset bundle from a file on first use and hands out a named asset, the first asset of
 * a type, or whole arrays from it, reusing the opened bundle afterwards. Opening goes through
 * LoadBundle, which raises a counter shared by every loader that counts refs. DoGarbageCollect
 * unloads unused assets and resets that counter once it passes the static limit.
 */
using System;
using System.IO;
using UnityEngine;

public class AssetBundleLoader : IDisposable
{
    public static int RefCountLimit = 50;

    string _path;
    AssetBundle _ab;

    public AssetBundleLoader(string bundlePath, bool countRef = true)
    {
        _path = bundlePath;
        CountRef = countRef;
    }

    public static int RefCount { get; protected set; }

    public bool CountRef { get; protected set; }

    public static void DoGarbageCollect()
    {
        // With the default limit of 50, the unload happens on the 51st counted open, not the 50th.
        if (RefCount > RefCountLimit)
        {
            Resources.UnloadUnusedAssets();
            RefCount = 0;
        }
    }

    public T Load<T>(string assetName = null) where T : UnityEngine.Object
    {
        T ret = null;
        if (_ab == null)
            _ab = LoadBundle();
        if (_ab != null)
        {
            if (assetName == null)
                ret = _ab.LoadAllAssets<T>()[0];
            else
                ret = _ab.LoadAsset<T>(assetName);
        }

        return ret;
    }

    public T[] LoadAll<T>() where T : UnityEngine.Object
    {
        T[] ret = null;
        if (_ab == null)
            _ab = LoadBundle();
        if (_ab != null)
            ret = _ab.LoadAllAssets<T>();

        return ret;
    }

    public UnityEngine.Object[] LoadAll()
    {
        UnityEngine.Object[] ret = null;
        if (_ab == null)
            _ab = LoadBundle();
        if (_ab != null)
            ret = _ab.LoadAllAssets();

        return ret;
    }

    public AssetBundle LoadBundle()
    {
        AssetBundle ret = null;
        // A missing file yields null without logging, so the Load methods then return null too.
        if (File.Exists(_path))
        {
            ret = AssetBundle.LoadFromFile(_path);
            if (ret == null)
            {
                Debug.LogError("Load assetbundle failed. -- " + _path);
                return null;
            }
        }

        if (CountRef)
        {
            ++RefCount;
        }

        return ret;
    }

    public void Dispose()
    {
        if (_ab != null)
        {
            // Unload(false) frees the bundle while objects already loaded from it stay usable.
            _ab.Unload(false);
        }
    }
}
