// Stand-in for UnityEngine.SceneManagement: scenes are not written, so loading one (at the start of the
// next frame, as Unity does) destroys the root objects not kept with DontDestroyOnLoad (Single mode),
// makes the scene active and raises sceneLoaded. The first scene is "Boot", build index 0.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal string m_Name;
        internal int m_BuildIndex;
        internal int m_Handle;

        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public string path { get { return "Assets/Scenes/" + m_Name + ".unity"; } }
        public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
        public bool IsValid() { return m_Handle != 0; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.SceneObjects())
            {
                if ((object)go.transform.parent == null) roots.Add(go);
            }
            return roots.ToArray();
        }

        public override int GetHashCode() { return m_Handle; }
        public override bool Equals(object other) { return other is Scene && ((Scene)other).m_Handle == m_Handle; }
        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
    }

    public static class SceneManager
    {
        sealed class PendingLoad
        {
            public Scene Scene;
            public LoadSceneMode Mode;
            public AsyncOperation Op;
        }

        static readonly List<Scene> s_Loaded = new List<Scene>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static Scene s_Active;
        static int s_NextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_NextHandle = 0;
            s_Active = NewScene("Boot", 0);
            s_Loaded.Add(s_Active);
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        static Scene NewScene(string name, int buildIndex)
        {
            Scene s = new Scene();
            s.m_Name = name;
            s.m_BuildIndex = buildIndex;
            s.m_Handle = ++s_NextHandle;
            return s;
        }

        internal static bool IsLoaded(int handle)
        {
            foreach (Scene s in s_Loaded)
            {
                if (s.m_Handle == handle) return true;
            }
            return false;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }
        public static int sceneCountInBuildSettings { get { return 0; } }

        public static Scene GetActiveScene() { return s_Active; }
        public static Scene GetSceneAt(int index) { return s_Loaded[index]; }

        public static Scene GetSceneByName(string name)
        {
            foreach (Scene s in s_Loaded)
            {
                if (s.m_Name == name) return s;
            }
            return new Scene();
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = s_Active;
            s_Active = scene;
            if (activeSceneChanged != null) activeSceneChanged(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) { Queue(NewScene(sceneName, -1), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(NewScene(sceneName, -1), mode); }
        public static void LoadScene(int sceneBuildIndex) { Queue(NewScene("", sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(NewScene("", sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(NewScene(sceneName, -1), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(NewScene(sceneName, -1), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(NewScene("", sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(NewScene("", sceneBuildIndex), mode); }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene s = GetSceneByName(sceneName);
            AsyncOperation op = new AsyncOperation();
            if (s.IsValid() && s_Loaded.Count > 1)
            {
                s_Loaded.Remove(s);
                if (s == s_Active) s_Active = s_Loaded[0];
                if (sceneUnloaded != null) sceneUnloaded(s);
            }
            op.Complete();
            return op;
        }

        static AsyncOperation Queue(Scene scene, LoadSceneMode mode)
        {
            PendingLoad p = new PendingLoad();
            p.Scene = scene;
            p.Mode = mode;
            p.Op = new AsyncOperation();
            p.Op.m_Progress = 0.9f;
            s_Pending.Add(p);
            EngineLoop.Track(p.Op);
            return p.Op;
        }

        // Runs at the start of a frame: performs the loads asked for (an async one once allowSceneActivation).
        internal static void ProcessPendingLoad()
        {
            while (s_Pending.Count > 0)
            {
                PendingLoad p = s_Pending[0];
                if (!p.Op.allowSceneActivation) return;
                s_Pending.RemoveAt(0);
                if (p.Mode == LoadSceneMode.Single)
                {
                    EngineLoop.ClearScene();
                    foreach (Scene old in s_Loaded.ToArray())
                    {
                        s_Loaded.Remove(old);
                        if (sceneUnloaded != null) sceneUnloaded(old);
                    }
                }
                s_Loaded.Add(p.Scene);
                if (p.Mode == LoadSceneMode.Single)
                {
                    s_Active = p.Scene;
                    Time.s_LevelLoadTime = Time.s_Time;
                }
                p.Op.m_Done = true;
                UnityAction<Scene, LoadSceneMode> h = sceneLoaded;
                if (h != null)
                {
                    try
                    {
                        h(p.Scene, p.Mode);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
