// Stand-in for UnityEngine.Application: paths under the data folder EngineLoop.Init gets, player
// settings, the log event and Quit. The platform is Android, so the code's Android paths run.
using System;
using System.Collections;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23,
        Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30,
        SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37,
        Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42, Hungarian = 18
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum UserAuthorization
    {
        WebCam = 1,
        Microphone = 2
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        internal static bool s_ConsoleLog = true;
        static string s_DataRoot;
        static LogCallback s_LogHandlers;
        static int s_Authorized;
        static readonly System.Collections.Generic.List<object[]> s_ThreadLogs = new System.Collections.Generic.List<object[]>();

        public static event LogCallback logMessageReceived
        {
            add { s_LogHandlers += value; }
            remove { s_LogHandlers -= value; }
        }

        // Messages logged on other threads reach logMessageReceived on the main thread, at the next frame.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (!EngineLoop.IsMainThread)
            {
                lock (s_ThreadLogs) s_ThreadLogs.Add(new object[] { condition, stackTrace, type });
                return;
            }
            LogCallback h = s_LogHandlers;
            if (h == null) return;
            try
            {
                h(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in log handler: " + e);
            }
        }

        internal static void FlushThreadLogs()
        {
            object[][] logs;
            lock (s_ThreadLogs)
            {
                if (s_ThreadLogs.Count == 0) return;
                logs = s_ThreadLogs.ToArray();
                s_ThreadLogs.Clear();
            }
            foreach (object[] l in logs) RaiseLog((string)l[0], (string)l[1], (LogType)l[2]);
        }

        // Sets the folder under which the application's paths live (EngineLoop.Init).
        internal static void SetDataRoot(string dataRoot)
        {
            s_DataRoot = Path.GetFullPath(dataRoot);
            Directory.CreateDirectory(persistentDataPath);
            Directory.CreateDirectory(temporaryCachePath);
            Directory.CreateDirectory(streamingAssetsPath);
        }

        internal static string DataRoot
        {
            get
            {
                if (s_DataRoot == null) SetDataRoot(Path.Combine(Path.GetTempPath(), "unity-standin-data"));
                return s_DataRoot;
            }
        }

        internal static void Reset()
        {
            s_LogHandlers = null;
            s_Authorized = 0;
            targetFrameRate = -1;
            runInBackground = false;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            systemLanguage = SystemLanguage.ChineseSimplified;
        }

        public static string persistentDataPath { get { return Path.Combine(DataRoot, "files"); } }
        public static string temporaryCachePath { get { return Path.Combine(DataRoot, "cache"); } }
        public static string dataPath { get { return Path.Combine(DataRoot, "data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(DataRoot, "data/StreamingAssets"); } }

        /// <summary>
        /// Fixed values: this stub always reports Android, not the editor, and playing, where Unity
        /// reports the platform and mode it actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get; set; } = "1.0.0";
        public static string identifier { get; set; } = "com.game.client";
        /// <summary>
        /// These are settable, with a fixed default, in this stub; in Unity, systemLanguage and
        /// internetReachability are read-only and follow the device.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.ChineseSimplified;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            EngineLoop.RequestQuit();
        }

        /// <summary>
        /// This stub only logs the URL, while Unity opens it in the browser or in the app that
        /// handles it.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        // No screen is drawn: the screenshot is not written.
        public static void CaptureScreenshot(string filename)
        {
            Debug.Log("Application.CaptureScreenshot: " + filename);
        }

        public static bool HasUserAuthorization(UserAuthorization mode) { return (s_Authorized & (int)mode) != 0; }

        /// <summary>
        /// The stub grants the mode at once and returns an operation that is already complete,
        /// while Unity asks the user, who may refuse.
        /// </summary>
        public static AsyncOperation RequestUserAuthorization(UserAuthorization mode)
        {
            s_Authorized |= (int)mode;
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
