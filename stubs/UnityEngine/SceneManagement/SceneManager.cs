// Stand-in for UnityEngine.SceneManagement: scenes are not written, so loading one (at the start of the
// next frame, as Unity does) destroys the root objects not kept with DontDestroyOnLoad (Single mode),
// makes the scene active and raises sceneLoaded. The first scene is "Boot", build index 0; a scene
// loaded by name has build index -1, one loaded by index has the name "".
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
        public bool isLoaded { get { return SceneManager.IsLoaded(m_Handle); } }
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

        static SceneManager() { Reset(); }

        internal static void Reset()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_NextHandle = 0;
            s_Active = NewScene("Boot", 0);
            s_Loaded.Add(s_Active);
            sceneLoaded = null;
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

        public static Scene GetActiveScene() { return s_Active; }

        /// <summary>
        /// Any scene name or index is accepted and queued here. Unity instead logs an error and
        /// loads nothing when the scene is not in the build settings.
        /// </summary>
        public static void LoadScene(string sceneName) { Queue(NewScene(sceneName, -1), LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(NewScene(sceneName, -1), mode); }
        public static void LoadScene(int sceneBuildIndex) { Queue(NewScene("", sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Queue(NewScene("", sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Queue(NewScene(sceneName, -1), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(NewScene(sceneName, -1), mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Queue(NewScene("", sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Queue(NewScene("", sceneBuildIndex), mode); }

        static AsyncOperation Queue(Scene scene, LoadSceneMode mode)
        {
            PendingLoad p = new PendingLoad();
            p.Scene = scene;
            p.Mode = mode;
            p.Op = new AsyncOperation();
            // Progress is 0.9 from the moment a load is queued, while Unity's progress climbs from
            // 0 as the scene loads before it stops at 0.9.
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
                    s_Loaded.Clear();
                    s_Active = p.Scene;
                    Time.s_LevelLoadTime = Time.s_Time;
                }
                s_Loaded.Add(p.Scene);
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
