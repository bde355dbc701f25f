// Stand-in for UnityEngine.AssetBundle. A bundle is either a folder laid out like Resources/ (asset
// "a/b" is the file a/b.<ext>), or one JSON file (what is downloaded and cached) whose keys are asset
// file names and whose values are the files' contents in the placeholder format of AssetLoader.cs:
//   { "ui/login.prefab": { ...prefab JSON... }, "config.txt": "text", "data.bytes": "base64:AAEC..." }
// A JSON object or array value is the file's JSON text; a "base64:" string is binary; any other string
// is the text itself. LoadAsset takes the key, the key without extension, or the file name alone
// (case-insensitive).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

namespace UnityEngine
{
    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;

        public AssetBundle assetBundle { get { return m_Bundle; } }
    }

    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();

        string m_Source;                                 // the file or folder it came from, or null
        readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>();
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        bool m_Unloaded;

        AssetBundle() { }

        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0, 0); }

        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0); }

        /// <summary>
        /// The stub ignores crc and offset, while Unity checks the CRC and reads the bundle
        /// starting at that byte offset in the file.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            string full = Path.GetFullPath(path);
            foreach (AssetBundle b in s_Loaded)
            {
                if (b.m_Source == full)
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
            }
            AssetBundle bundle = null;
            if (Directory.Exists(full))
            {
                bundle = new AssetBundle();
                foreach (string f in Directory.GetFiles(full, "*", SearchOption.AllDirectories))
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (AssetLoader.IsAssetExtension(ext)) bundle.m_Files[f.Substring(full.Length + 1).Replace('\\', '/')] = File.ReadAllBytes(f);
                }
            }
            else if (File.Exists(full))
            {
                bundle = Parse(File.ReadAllBytes(full));
            }
            if ((object)bundle == null)
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            bundle.m_Source = full;
            bundle.m_Name = Path.GetFileNameWithoutExtension(full);
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }

        /// <summary>
        /// The stub ignores crc, unlike Unity, which checks it against the data.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            AssetBundle bundle = binary != null ? Parse(binary) : null;
            if ((object)bundle == null)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            s_Loaded.Add(bundle);
            return bundle;
        }

        /// <summary>
        /// This and LoadFromMemoryAsync load synchronously, so the request is already done when
        /// returned; in Unity the load runs in the background and completes on a later frame.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.m_Bundle = LoadFromFile(path);
            r.Complete();
            return r;
        }

        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary)
        {
            AssetBundleCreateRequest r = new AssetBundleCreateRequest();
            r.m_Bundle = LoadFromMemory(binary);
            r.Complete();
            return r;
        }

        static AssetBundle Parse(byte[] data)
        {
            JsonData json;
            try
            {
                json = JsonMapper.ToObject(new TextAsset("", data).text);
            }
            catch (Exception)
            {
                return null;
            }
            if (!json.IsObject) return null;
            AssetBundle bundle = new AssetBundle();
            foreach (string key in ((IDictionary)json).Keys)
            {
                JsonData v = json[key];
                byte[] bytes;
                if (v == null) bytes = new byte[0];
                else if (v.IsString)
                {
                    string s = (string)v;
                    bytes = s.StartsWith("base64:") ? Convert.FromBase64String(s.Substring(7)) : Encoding.UTF8.GetBytes(s);
                }
                else bytes = Encoding.UTF8.GetBytes(v.ToJson());
                bundle.m_Files[key.Replace('\\', '/')] = bytes;
            }
            return bundle;
        }

        string FindKey(string name)
        {
            if (name == null) return null;
            name = name.Replace('\\', '/');
            foreach (string k in m_Files.Keys)
            {
                if (string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) return k;
            }
            foreach (string k in m_Files.Keys)
            {
                string noExt = k.Substring(0, k.Length - Path.GetExtension(k).Length);
                if (string.Equals(noExt, name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(k), name, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(k), name, StringComparison.OrdinalIgnoreCase)) return k;
            }
            return null;
        }

        Object Asset(string key, Type type)
        {
            Object asset;
            if (!m_Assets.TryGetValue(key, out asset) || asset.m_Destroyed)
            {
                asset = AssetLoader.ReadBytes(Path.GetFileNameWithoutExtension(key), Path.GetExtension(key).ToLowerInvariant(), m_Files[key]);
                if ((object)asset == null) return null;
                m_Assets[key] = asset;
            }
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if ((object)go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public bool Contains(string name) { return !m_Unloaded && FindKey(name) != null; }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Unloaded) return null;
            string key = FindKey(name);
            return key != null ? Asset(key, type) : null;
        }

        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }

        public T[] LoadAllAssets<T>() where T : Object
        {
            Object[] all = LoadAllAssets(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public Object[] LoadAllAssets(Type type)
        {
            List<Object> found = new List<Object>();
            if (!m_Unloaded)
            {
                List<string> keys = new List<string>(m_Files.Keys);
                keys.Sort(StringComparer.Ordinal);
                foreach (string k in keys)
                {
                    Object o = Asset(k, type);
                    if ((object)o != null) found.Add(o);
                }
            }
            return found.ToArray();
        }

        // Frees the bundle; with true, the assets loaded from it are destroyed too.
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Unloaded) return;
            m_Unloaded = true;
            s_Loaded.Remove(this);
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Assets.Values) EngineLoop.DestroyNow(o);
            }
            m_Assets.Clear();
            m_Files.Clear();
            EngineLoop.DestroyNow(this);
        }

        internal static void Reset() { s_Loaded.Clear(); }
    }
}
