// Stand-in for UnityEngine.Resources: loads assets from the Resources/ folder EngineLoop.Init gets
// (formats: see AssetLoader.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset { get { return m_Asset; } }
    }

    public sealed class Resources
    {
        static string s_Root;

        internal static void SetRoot(string root) { s_Root = root != null ? Path.GetFullPath(root) : null; }
        internal static string Root { get { return s_Root ?? Path.GetFullPath("Resources"); } }

        internal static void Reset() { AssetLoader.ClearCache(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return AssetLoader.Load(Root, path, systemTypeInstance);
        }

        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            return AssetLoader.LoadAll(Root, path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
            return result;
        }

        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is loaded synchronously and the request is completed before it is
            // returned, unlike Unity, where the request finishes on a later frame.
            ResourceRequest r = new ResourceRequest();
            r.m_Asset = Load(path, type);
            r.Complete();
            return r;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            AssetLoader.Forget(assetToUnload);
            AudioClip clip = assetToUnload as AudioClip;
            if ((object)clip != null) clip.UnloadAudioData();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here; Unity frees assets that are no longer referenced.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
