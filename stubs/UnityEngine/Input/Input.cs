// Stand-in for UnityEngine.Input: touches, mouse, keys, axes and sensors as set by Player or a test
// through the Set* members (stand-in only). Down/Up states are worked out by EngineLoop at each frame
// start. Touches given by SetTouches keep their phases for the next frame; at the start of each later
// frame Began/Moved touches become Stationary and Ended/Canceled ones are dropped, as on a device
// where the finger stays still.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        FaceUp = 5,
        FaceDown = 6
    }

    /// <summary>
    /// Only five of Unity's Touch members are here; tapCount, pressure, radius, rawPosition and the
    /// rest are absent.
    /// </summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Every member is settable here and none comes from a sensor, while Unity reads rotationRate
    /// and gravity from the device and makes them read-only.
    /// </summary>
    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        public Vector3 rotationRate { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0f, 0f, -1f);
    }

    public static class Input
    {
        static readonly List<Touch> s_Touches = new List<Touch>();
        static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_PrevKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_MousePosition;
        static Gyroscope s_Gyro = new Gyroscope();
        static string s_InputString = "";
        static string s_PendingString = "";
        static bool s_FreshTouches;

        internal static void Reset()
        {
            s_Touches.Clear();
            s_Keys.Clear();
            s_PrevKeys.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Axes.Clear();
            s_MousePosition = Vector3.zero;
            s_Gyro = new Gyroscope();
            s_InputString = s_PendingString = "";
            acceleration = new Vector3(0f, 0f, -1f);
            multiTouchEnabled = true;
            deviceOrientation = DeviceOrientation.LandscapeLeft;
        }

        // ---- stand-in setters (Player and tests) ----

        // The touches of the next frames (each keeps its phase for one frame, see above).
        public static void SetTouches(params Touch[] touches)
        {
            s_Touches.Clear();
            if (touches != null) s_Touches.AddRange(touches);
            s_FreshTouches = true;
        }

        // Mouse position in pixels (bottom-left origin) and whether the left button is held.
        public static void SetMouse(Vector3 pos, bool down)
        {
            s_MousePosition = pos;
            SetKey(KeyCode.Mouse0, down);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) s_Keys.Add(key);
            else s_Keys.Remove(key);
        }

        public static void SetAxis(string axisName, float value) { s_Axes[axisName] = value; }

        // Text typed during the next frame (Input.inputString).
        public static void SetInputString(string text) { s_PendingString = text ?? ""; }

        // ---- frame hooks (EngineLoop) ----

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_Keys)
            {
                if (!s_PrevKeys.Contains(k)) s_Down.Add(k);
            }
            foreach (KeyCode k in s_PrevKeys)
            {
                if (!s_Keys.Contains(k)) s_Up.Add(k);
            }
            s_PrevKeys.Clear();
            s_PrevKeys.UnionWith(s_Keys);
            s_InputString = s_PendingString;
            s_PendingString = "";
            if (s_FreshTouches)
            {
                s_FreshTouches = false;
                return;
            }
            for (int i = s_Touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_Touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    s_Touches.RemoveAt(i);
                }
                else if (t.phase != TouchPhase.Stationary)
                {
                    t.phase = TouchPhase.Stationary;
                    t.deltaPosition = Vector2.zero;
                    s_Touches[i] = t;
                }
            }
        }

        // ---- Unity's API ----

        public static int touchCount { get { return s_Touches.Count; } }
        public static Touch[] touches { get { return s_Touches.ToArray(); } }
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition { get { return s_MousePosition; } }
        /// <summary>
        /// Settable here and fixed at (0, 0, -1) until set, unlike Unity, where acceleration is
        /// read-only and comes from the accelerometer.
        /// </summary>
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
        public static Gyroscope gyro { get { return s_Gyro; } }
        /// <summary>
        /// Settable here, unlike Unity, where deviceOrientation is read-only and reported by the
        /// device.
        /// </summary>
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.LandscapeLeft;
        public static string inputString { get { return s_InputString; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
        public static bool GetKey(string name) { return GetKey(KeyCodes.FromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyCodes.FromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyCodes.FromName(name)); }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// An axis never set gives 0 here, while Unity throws an ArgumentException for an axis not
        /// set up in the input settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }
    }
}
