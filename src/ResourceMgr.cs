/*
 * Loads assets by path, first from an .uab bundle under persistentDataPath when that file exists,
 * then from Resources, and keeps results in one shared cache keyed by path. Every loader goes
 * through _Load, whose arguments decide whether a result is cached, and whether it outlives
 * ClearCachedAsset (Permanent) or not (Scene). The instantiating wrappers give each clone its
 * prefab's name. Lua sources follow their own order: a loose file under persistentDataPath comes
 * before the bundled TextAsset.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 资源加载: Resources, or the bundle "<persistentDataPath>/<path>.uab" that a downloaded update
/// (GameInit's DecompressUab) put in its place. Lua files: "Lua/<name>.lua", likewise.
/// </summary>
public static class ResourceMgr
{
    /// <summary>
    /// When false, nothing new is cached, but entries already cached are still returned.
    /// </summary>
    public static bool NeedCache = true;

    static CacheDictionary ms_kCache = new CacheDictionary();

    static T _Load<T>(string path, bool bCache, CacheType eType = CacheType.Scene) where T : Object
    {
        if (string.IsNullOrEmpty(path))
        {
            return null;
        }
        CacheObject kCached;
        // A path cached as one type is loaded again when asked for as another, and that load then
        // replaces the cache entry.
        if (ms_kCache.TryGetValue(path, out kCached) && kCached.CObject is T)
        {
            return (T)kCached.CObject;
        }

        T asset = null;
        // Example: the path "UI/Login" maps to <persistentDataPath>/UI/Login.uab, and the asset in
        // it is looked up by the last part, "Login".
        string bundle = Path.Combine(Application.persistentDataPath, path + ".uab");
        if (File.Exists(bundle))
        {
            using (AssetBundleLoader loader = new AssetBundleLoader(bundle))
            {
                asset = loader.Load<T>(Path.GetFileName(path));
            }
        }
        // Falls back to Resources when the bundle is absent or lacks the asset.
        if (asset == null)
        {
            asset = Resources.Load<T>(path);
        }
        // Failed loads are never cached, so a missing path is tried again on every call.
        if (asset != null && bCache && NeedCache)
        {
            ms_kCache[path] = new CacheObject { CObject = asset, CType = eType, OType = typeof(T) };
        }
        return asset;
    }

    static GameObject _Instantiate(GameObject prefab)
    {
        if (prefab == null)
        {
            return null;
        }
        // Setting the name drops the "(Clone)" suffix that Unity appends.
        GameObject go = (GameObject)Object.Instantiate(prefab);
        go.name = prefab.name;
        return go;
    }

    public static GameObject LoadUIResources(string path, bool bCache = true)
    {
        // UI prefabs are cached as Permanent, so ClearCachedAsset keeps them.
        return _Instantiate(_Load<GameObject>(path, bCache, CacheType.Permanent));
    }

    public static GameObject SyncLoadResource(string path, bool bInstantiate = true, bool bCache = false)
    {
        GameObject prefab = _Load<GameObject>(path, bCache);
        // With bInstantiate false the shared prefab itself is returned, so changes to it carry
        // into later clones.
        return bInstantiate ? _Instantiate(prefab) : prefab;
    }

    public static T SyncLoadResource<T>(string path, bool bInstantiate = false, bool bCache = false) where T : Object
    {
        T asset = _Load<T>(path, bCache);
        // Unlike the GameObject overload, this one returns the asset itself by default, without
        // cloning.
        return bInstantiate && asset != null ? (T)Object.Instantiate(asset) : asset;
    }

    public static T LoadResource<T>(string path, bool bInstantiate = true, bool bCache = false,
        System.Action<T> onLoaded = null, System.Action<string> onFailed = null) where T : Object
    {
        // Loading is synchronous, so onLoaded or onFailed runs before this method returns.
        T asset = SyncLoadResource<T>(path, bInstantiate, bCache);
        if (asset != null && onLoaded != null)
        {
            onLoaded(asset);
        }
        else if (asset == null && onFailed != null)
        {
            onFailed(path);
        }
        return asset;
    }

    public static Texture2D SyncLoadTexture(string path, bool addToCache = false)
    {
        return _Load<Texture2D>(path, addToCache);
    }

    public static AudioClip LoadAudioClip(string path)
    {
        return _Load<AudioClip>(path, false);
    }

    public static T LoadFont<T>(string name) where T : Object
    {
        // Fonts are looked up under Font/ and cached as Permanent.
        return _Load<T>("Font/" + name, true, CacheType.Permanent);
    }

    public static string LoadText(string name)
    {
        // A missing asset gives null, not an empty string.
        TextAsset ta = _Load<TextAsset>(name, false);
        return ta != null ? ta.text : null;
    }

    /// <summary>dir/name.txt, or null when absent.</summary>
    public static string LoadTextEx(string dir, string name)
    {
        string file = Path.Combine(dir, name + ".txt");
        // Reads straight from disk, without bundles, Resources or the cache.
        return File.Exists(file) ? File.ReadAllText(file) : null;
    }

    public static byte[] LoadBytes(string path)
    {
        TextAsset ta = _Load<TextAsset>(path, false);
        return ta != null ? ta.bytes : null;
    }

    public static byte[] LoadCsv(string path)
    {
        return LoadBytes(path);
    }

    public static byte[] LoadIni(string path)
    {
        return LoadBytes(path);
    }

    public static byte[] LoadProto()
    {
        return LoadBytes("Proto/proto");
    }

    public static byte[] LoadLua(string name)
    {
        // Example: the name "main" is tried as <persistentDataPath>/Lua/main.lua before the
        // TextAsset Lua/main, and neither result is cached.
        string file = Path.Combine(Application.persistentDataPath, "Lua/" + name + ".lua");
        if (File.Exists(file))
        {
            return File.ReadAllBytes(file);
        }
        return LoadBytes("Lua/" + name);
    }

    public static AsyncOperation LoadSceneAsync(string sceneName)
    {
        return SceneManager.LoadSceneAsync(sceneName);
    }

    public static void StartParticleEmitters(GameObject go)
    {
        foreach (ParticleSystem ps in go.GetComponentsInChildren<ParticleSystem>(true))
        {
            ps.Play();
        }
    }

    /// <summary>Drops the assets cached for the scene being left.</summary>
    public static void ClearCachedAsset()
    {
        // The keys are copied first, so entries can be removed during the loop.
        foreach (string key in new System.Collections.Generic.List<string>(ms_kCache.Keys))
        {
            if (ms_kCache[key].CType == CacheType.Scene)
            {
                ms_kCache.Remove(key);
            }
        }
    }

    public static void OnSceneLoaded(int level)
    {
        // Runs the bundle loader's collection after each scene load, as Update also does on every
        // call.
        AssetBundleLoader.DoGarbageCollect();
    }

    public static void Update()
    {
        AssetBundleLoader.DoGarbageCollect();
    }

    /// <summary>Forgets every cached asset, so a re-init after an update loads the new files.</summary>
    public static void DoDispose()
    {
        // Permanent entries are dropped as well, unlike in ClearCachedAsset.
        ms_kCache.Clear();
    }
}
