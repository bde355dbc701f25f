// The engine stand-in's driver (no Unity counterpart): holds the scene's objects and runs frames in
// Unity's order. Player and tests call Init, then Frame/Run/RunUntil.
//
// One frame: time advances; Input computes Down/Up; a pending scene load runs; FixedUpdate steps
// (with WaitForFixedUpdate coroutines); pending Start calls; Update; completed events of finished
// async operations; coroutines (null, WaitForSeconds, custom yields, async operations); Invoke
// timers; LateUpdate; destroys due; OnGUI; WaitForEndOfFrame coroutines; destroys due;
// OnApplicationQuit once Application.Quit was called.
// In simulated time (RealTime false) a frame takes no wall time, except that while HTTP requests run
// it waits up to FrameTime for one to finish, so network replies arrive within a bounded frame count.
// Lifecycle messages are looked up on any Component class, so engine stand-ins may use them too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> s_Scene = new List<GameObject>();
        static readonly List<Component> s_Live = new List<Component>();     // switched-on components (dropped lazily)
        static bool s_LiveDirty;
        static bool s_SceneDirty;
        static readonly List<Component> s_PendingStart = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_Destroy = new List<KeyValuePair<Object, float>>();
        static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrameClock;
        static bool s_QuitRequested;
        static bool s_QuitSent;
        static float s_FrameTime = 1f / 30f;
        static int s_MainThread = Thread.CurrentThread.ManagedThreadId;

        // The thread that runs frames (the one that called Init, or the first Frame).
        internal static bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == s_MainThread; } }

        // Simulated seconds per frame (default 1/30); in RealTime mode the pace of frames.
        public static float FrameTime
        {
            get { return s_FrameTime; }
            set { s_FrameTime = value > 0f ? value : 1f / 30f; }
        }

        // Player: frames follow the wall clock (delta time measured, frames paced to FrameTime or targetFrameRate).
        public static bool RealTime { get; set; }

        // True while OnGUI messages run (the IMGUI stand-in may check it).
        internal static bool InOnGUI { get; private set; }

        // Set by Application.Quit.
        public static bool QuitRequested { get { return s_QuitRequested; } }

        // resourcesRoot: the Resources/ folder Resources.Load reads; dataRoot: the folder under which
        // Application's paths (persistentDataPath, temporaryCachePath, ...) and PlayerPrefs live.
        public static void Init(string resourcesRoot, string dataRoot)
        {
            s_MainThread = Thread.CurrentThread.ManagedThreadId;
            Resources.SetRoot(resourcesRoot);
            Application.SetDataRoot(dataRoot);
            PlayerPrefs.Load();
            s_LastFrameClock = s_Clock.Elapsed.TotalSeconds;
            AndroidDevice.Install();
        }

        // Runs frames; stops early after the frame that handles Application.Quit.
        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Frame();
                if (s_QuitSent) return;
            }
        }

        // Runs frames until done() is true (checked before each frame); false if maxFrames passed first.
        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame();
            }
            return done();
        }

        // Destroys every object and clears the engine's state (test isolation). Init's folders stay.
        public static void Reset()
        {
            foreach (GameObject go in s_Scene.ToArray())
            {
                if ((object)go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            s_Scene.Clear();
            s_Live.Clear();
            s_LiveDirty = s_SceneDirty = false;
            s_PendingStart.Clear();
            s_Destroy.Clear();
            s_Operations.Clear();
            Coroutines.Reset();
            Invokes.Reset();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Resources.Reset();
            AssetBundle.Reset();
            SceneManagement.SceneManager.Reset();
            ComponentFamilies.Reset();
            UnityPlayer.Reset();
            PlayerPrefs.Load();
            s_QuitRequested = false;
            s_QuitSent = false;
            RealTime = false;
            s_FrameTime = 1f / 30f;
            s_LastFrameClock = s_Clock.Elapsed.TotalSeconds;
        }

        internal static float RealtimeSinceStartup
        {
            get { return RealTime ? (float)s_Clock.Elapsed.TotalSeconds : Time.s_UnscaledTime; }
        }

        public static void Frame()
        {
            float dt = s_FrameTime;
            if (RealTime)
            {
                float pace = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : s_FrameTime;
                double wait = s_LastFrameClock + pace - s_Clock.Elapsed.TotalSeconds;
                if (wait > 0) Thread.Sleep((int)(wait * 1000));
                double now = s_Clock.Elapsed.TotalSeconds;
                dt = Mathf.Min((float)(now - s_LastFrameClock), Time.maximumDeltaTime);
                s_LastFrameClock = now;
            }
            else
            {
                // Simulated frames take no wall time, but HTTP does: while requests run, a frame
                // lasts at most FrameTime of real time, so RunUntil(maxFrames) gives them real time.
                HttpJob.WaitForNetwork((int)(s_FrameTime * 1000));
            }
            if (Time.s_FrameCount == 0) s_MainThread = Thread.CurrentThread.ManagedThreadId;
            Application.FlushThreadLogs();
            UnityPlayer.Deliver();
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_UnscaledTime += dt;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_SmoothDeltaTime = Time.s_FrameCount == 1 ? Time.s_DeltaTime : Time.s_SmoothDeltaTime * 0.8f + Time.s_DeltaTime * 0.2f;
            Input.BeginFrame();

            SceneManagement.SceneManager.ProcessPendingLoad();
            FixedSteps();
            RunStarts();
            CallAll(CallKind.Update);
            PollOperations();
            Coroutines.Resume(CoroutinePhase.Update);
            Invokes.Run();
            CallAll(CallKind.LateUpdate);
            ProcessDestroys();
            ComponentFamilies.Render();
            InOnGUI = true;
            try
            {
                CallAll(CallKind.OnGUI);
            }
            finally
            {
                InOnGUI = false;
            }
            Coroutines.Resume(CoroutinePhase.EndOfFrame);
            ProcessDestroys();
            if (s_QuitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                // Only OnApplicationQuit is sent, and objects stay alive. Unity afterwards tears
                // the scene down, calling OnDisable and OnDestroy on its objects.
                foreach (Component c in LiveSnapshot())
                {
                    Messages.Invoke(Messages.Table(c.GetType()).OnApplicationQuit, c, null);
                }
            }
        }

        // Sends OnApplicationPause(paused) to the active scripts, as a device does when the app goes to the background.
        public static void ApplicationPause(bool paused)
        {
            object[] args = { paused };
            foreach (Component c in LiveSnapshot())
            {
                Messages.Invoke(Messages.Table(c.GetType()).OnApplicationPause, c, args);
            }
        }

        internal static void RequestQuit() { s_QuitRequested = true; }

        enum CallKind
        {
            Update,
            LateUpdate,
            FixedUpdate,
            OnGUI
        }

        static Component[] LiveSnapshot()
        {
            if (s_LiveDirty)
            {
                s_LiveDirty = false;
                s_Live.RemoveAll(c =>
                {
                    if (c.m_On) return false;
                    c.m_InLive = false;
                    return true;
                });
            }
            return s_Live.ToArray();
        }

        static void SwitchOff(Component c)
        {
            c.m_On = false;
            s_LiveDirty = true;
        }

        static void CallAll(CallKind kind)
        {
            // Components are called in the order they were first switched on, with no Script
            // Execution Order as Unity applies it.
            foreach (Component c in LiveSnapshot())
            {
                if (!c.m_On || !c.m_Started || c.m_Destroyed) continue;
                MessageTable t = Messages.Table(c.GetType());
                if (!t.PerFrame) continue;
                MethodInfo m;
                switch (kind)
                {
                    case CallKind.Update: m = t.Update; break;
                    case CallKind.LateUpdate: m = t.LateUpdate; break;
                    case CallKind.FixedUpdate: m = t.FixedUpdate; break;
                    // OnGUI is called once per frame here, while Unity calls it at least for
                    // layout and repaint, plus once for each input event.
                    default: m = t.OnGUI; break;
                }
                if (m != null) Messages.Invoke(m, c, null);
            }
        }

        static void FixedSteps()
        {
            int steps = 0;
            // At most ten fixed steps run per frame; after the tenth, fixed time jumps to the
            // current time and the remaining steps are dropped. For example, a 1-second simulated
            // frame with fixedDeltaTime 0.02 runs 10 steps, not 50. This cap is the stub's own:
            // Unity bounds the catch-up through Time.maximumDeltaTime, which here limits only
            // RealTime frames.
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time && steps < 10)
            {
                steps++;
                Time.s_FixedTime += Time.fixedDeltaTime;
                RunStarts();
                Time.s_InFixedUpdate = true;
                try
                {
                    CallAll(CallKind.FixedUpdate);
                    ComponentFamilies.AfterFixedStep();
                    Coroutines.Resume(CoroutinePhase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedUpdate = false;
                }
            }
            if (steps == 10) Time.s_FixedTime = Time.s_Time;
        }

        static void RunStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                Component[] pending = s_PendingStart.ToArray();
                s_PendingStart.Clear();
                foreach (Component c in pending)
                {
                    if (!c.m_On || c.m_Started || c.m_Destroyed) continue;
                    c.m_Started = true;
                    MethodInfo start = Messages.Table(c.GetType()).Start;
                    if (start == null) continue;
                    object r = Messages.Invoke(start, c, null);
                    System.Collections.IEnumerator routine = r as System.Collections.IEnumerator;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (routine != null && (object)mb != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }
        }

        // ---- scene bookkeeping ----

        internal static List<GameObject> SceneObjects()
        {
            if (s_SceneDirty)
            {
                s_SceneDirty = false;
                s_Scene.RemoveAll(g => !g.m_InScene);
            }
            return s_Scene;
        }

        internal static void AddToScene(GameObject go)
        {
            if (go.m_InScene) return;
            go.m_InScene = true;
            s_Scene.Add(go);
        }

        internal static void OnParentChanged(GameObject go)
        {
            Transform p = go.m_Transform.m_Parent;
            if ((object)p != null && p.m_GameObject.m_InScene && !go.m_InScene) AddTree(go);
            UpdateActivation(go);
        }

        static void AddTree(GameObject go)
        {
            go.m_IsAsset = false;
            AddToScene(go);
            foreach (Transform c in go.m_Transform.m_Children) AddTree(c.m_GameObject);
        }

        // Brings every component of the tree in line with its active state (Awake, OnEnable, OnDisable).
        internal static void UpdateActivation(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) UpdateActivation(c);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (ReferenceEquals(child.m_Parent, go.m_Transform)) UpdateActivation(child.m_GameObject);
            }
        }

        internal static void UpdateActivation(Component c)
        {
            if (c.m_Destroyed || c is Transform) return;
            GameObject go = c.m_GameObject;
            bool active = go.activeInHierarchy;
            if (active && !c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Invoke(Messages.Table(c.GetType()).Awake, c, null);
                if (c.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool on = active && c.SelfEnabled;
            if (on && !c.m_On)
            {
                c.m_On = true;
                if (!c.m_InLive)
                {
                    c.m_InLive = true;
                    s_Live.Add(c);
                }
                if (!c.m_Started) s_PendingStart.Add(c);
                Messages.Invoke(Messages.Table(c.GetType()).OnEnable, c, null);
            }
            else if (!on && c.m_On)
            {
                SwitchOff(c);
                Messages.Invoke(Messages.Table(c.GetType()).OnDisable, c, null);
            }
            if (!active && c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_Destroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100 && s_Destroy.Count > 0; guard++)
            {
                float now = Time.time;
                List<Object> due = new List<Object>();
                s_Destroy.RemoveAll(p =>
                {
                    if (p.Value > now) return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            // Destroyed objects leave the scene list, so nothing keeps them reachable.
            SceneObjects();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DisableComponent(c);
                if (c.m_Awoken) Messages.Invoke(Messages.Table(c.GetType()).OnDestroy, c, null);
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                c.OnEngineDestroy();
                return;
            }
            obj.m_Destroyed = true;
            obj.OnEngineDestroy();
        }

        static void DisableComponent(Component c)
        {
            if (c.m_On)
            {
                SwitchOff(c);
                Messages.Invoke(Messages.Table(c.GetType()).OnDisable, c, null);
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray()) DisableComponent(c);
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c.m_Awoken && !c.m_Destroyed) Messages.Invoke(Messages.Table(c.GetType()).OnDestroy, c, null);
                }
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    c.OnEngineDestroy();
                }
                g.m_Destroyed = true;
                if (g.m_InScene)
                {
                    g.m_InScene = false;
                    s_SceneDirty = true;
                }
            }
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform c in go.m_Transform.m_Children) CollectTree(c.m_GameObject, tree);
        }

        // Destroys the scene's root objects not kept with DontDestroyOnLoad (scene change).
        internal static void ClearScene()
        {
            foreach (GameObject go in s_Scene.ToArray())
            {
                if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
            }
        }

        // ---- asynchronous operations ----

        // Tracks an operation so that its completed event is raised on the main thread once done.
        internal static void Track(AsyncOperation op)
        {
            if (!s_Operations.Contains(op)) s_Operations.Add(op);
        }

        static void PollOperations()
        {
            if (s_Operations.Count == 0) return;
            foreach (AsyncOperation op in s_Operations.ToArray())
            {
                if (op.RaiseIfDone()) s_Operations.Remove(op);
            }
        }

        // A type by name (full or short) across the loaded assemblies, the game's classes included.
        internal static Type FindType(string name)
        {
            Type found;
            if (s_Types.TryGetValue(name, out found)) return found;
            if (!s_GameLoaded)
            {
                s_GameLoaded = true;
                try
                {
                    Assembly.Load("Assembly-CSharp");
                }
                catch (Exception)
                {
                }
            }
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name, false);
                if (t != null)
                {
                    found = t;
                    break;
                }
            }
            if (found == null)
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        types = e.Types;
                    }
                    foreach (Type t in types)
                    {
                        if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t))
                        {
                            found = t;
                            break;
                        }
                    }
                    if (found != null) break;
                }
            }
            s_Types[name] = found;
            return found;
        }

        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        static bool s_GameLoaded;
    }
}
