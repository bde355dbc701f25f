// Stand-in for NGUI's UICamera: each frame reads the engine's Input (touches, else the mouse),
// finds the object under each touch by ray-casting the colliders that the event cameras see
// (highest widget depth first, then nearest; outside a clipping panel's region does not count), and
// sends it OnPress, OnClick, OnDoubleClick, OnDragStart, OnDrag, OnDragOver, OnDragOut, OnDragEnd,
// OnDrop, OnSelect, OnHover, OnScroll and OnKey as messages. The first enabled UICamera (highest
// camera depth) does the work for all of them.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ClickNotification
    {
        None,
        Always,
        BasedOnDelta,
    }

    /// <summary>
    /// State of one touch or mouse button.
    /// </summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public Camera pressedCam;
        public GameObject last;
        public GameObject current;
        public GameObject pressed;
        public GameObject dragged;
        public float pressTime;
        public ClickNotification clickNotification = ClickNotification.Always;
        public bool touchBegan = true;
        public bool pressStarted = false;
        public bool dragStarted = false;
    }

    public delegate void OnScreenResize();

    public static List<UICamera> list = new List<UICamera>();
    public static OnScreenResize onScreenResize;

    public static UICamera current;
    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID = -100;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static Vector3 lastWorldPosition = Vector3.zero;
    public static GameObject hoveredObject;
    public static bool isDragging = false;
    public static GameObject genericEventHandler;
    public static GameObject fallThrough;

    /// <summary>
    /// Seconds between two clicks on one object that make a double click.
    /// </summary>
    public const float DoubleClickTime = 0.35f;

    public LayerMask eventReceiverMask = -1;
    public bool useMouse = true;
    public bool useTouch = true;
    public bool useKeyboard = true;
    public float mouseDragThreshold = 4f;
    public float mouseClickThreshold = 10f;
    public float touchDragThreshold = 40f;
    public float touchClickThreshold = 40f;
    public float rangeDistance = -1f;

    static GameObject mSelected;
    static MouseOrTouch[] mMouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
    static Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();
    static GameObject mLastClicked;
    static float mLastClickTime = -100f;
    static int mScreenWidth = -1;
    static int mScreenHeight = -1;

    static readonly KeyCode[] mKeys = { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.Escape, KeyCode.Tab,
        KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.Backspace, KeyCode.Delete };

    Camera mCam;

    public Camera cachedCamera
    {
        get { if (mCam == null) mCam = GetComponent<Camera>(); return mCam; }
    }

    /// <summary>
    /// The object that receives keys and OnSelect; changing it deselects the old one.
    /// </summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null) Notify(value, "OnSelect", true);
        }
    }

    /// <summary>
    /// Touches and mouse buttons that are holding an object down.
    /// </summary>
    public static int touchCount
    {
        get
        {
            int count = 0;
            foreach (MouseOrTouch t in mTouches.Values) if (t.pressed != null) ++count;
            for (int i = 0; i < mMouse.Length; ++i) if (mMouse[i].pressed != null) ++count;
            return count;
        }
    }

    public static bool IsPressed(GameObject go)
    {
        foreach (MouseOrTouch t in mTouches.Values) if (t.pressed == go) return true;
        for (int i = 0; i < mMouse.Length; ++i) if (mMouse[i].pressed == go) return true;
        return false;
    }

    /// <summary>
    /// Sends an event message to go (when active) and to the generic event handler.
    /// </summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        Send(go, funcName, obj);
        if (genericEventHandler != null && genericEventHandler != go) Send(genericEventHandler, funcName, obj);
    }

    static void Send(GameObject go, string funcName, object obj)
    {
        if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
        else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    void Awake()
    {
        if (currentCamera == null) currentCamera = cachedCamera;
    }

    void OnEnable()
    {
        if (list.Count == 0)
        {
            // The first event camera starts with no touches, selection or hover left over.
            mTouches.Clear();
            for (int i = 0; i < mMouse.Length; ++i) mMouse[i] = new MouseOrTouch();
            mSelected = null;
            hoveredObject = null;
            currentTouch = null;
        }
        if (!list.Contains(this)) list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    static int CompareByDepth(UICamera a, UICamera b)
    {
        float da = a.cachedCamera != null ? a.cachedCamera.depth : 0f;
        float db = b.cachedCamera != null ? b.cachedCamera.depth : 0f;
        return db.CompareTo(da);
    }

    void Update()
    {
        list.RemoveAll(c => c == null);
        list.Sort(CompareByDepth);
        if (list.Count == 0 || list[0] != this) return;

        current = this;
        currentCamera = cachedCamera;

        if (mScreenWidth != Screen.width || mScreenHeight != Screen.height)
        {
            bool first = mScreenWidth < 0;
            mScreenWidth = Screen.width;
            mScreenHeight = Screen.height;
            if (!first && onScreenResize != null) onScreenResize();
        }

        if (useTouch) ProcessTouches();
        if (useMouse && Input.touchCount == 0) ProcessMouse();
        if (useKeyboard && mSelected != null)
        {
            for (int i = 0; i < mKeys.Length; ++i)
            {
                if (Input.GetKeyDown(mKeys[i])) Notify(mSelected, "OnKey", mKeys[i]);
            }
        }
        current = null;
    }

    void ProcessTouches()
    {
        HashSet<int> seen = new HashSet<int>();
        for (int i = 0; i < Input.touchCount; ++i)
        {
            Touch touch = Input.GetTouch(i);
            seen.Add(touch.fingerId);
            MouseOrTouch t;
            if (!mTouches.TryGetValue(touch.fingerId, out t))
            {
                t = new MouseOrTouch();
                mTouches[touch.fingerId] = t;
            }
            bool pressed = touch.phase == TouchPhase.Began || t.touchBegan;
            bool unpressed = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            t.touchBegan = false;
            t.delta = pressed ? Vector2.zero : touch.position - t.pos;
            t.lastPos = t.pos;
            t.pos = touch.position;
            currentTouchID = touch.fingerId;
            currentTouch = t;
            Hit(t, pressed);
            ProcessTouch(pressed, unpressed, touchDragThreshold, touchClickThreshold);
            if (unpressed) mTouches.Remove(touch.fingerId);
        }

        // A touch that vanished without ending is released where it was.
        List<int> gone = new List<int>();
        foreach (int id in mTouches.Keys) if (!seen.Contains(id)) gone.Add(id);
        for (int i = 0; i < gone.Count; ++i)
        {
            currentTouchID = gone[i];
            currentTouch = mTouches[gone[i]];
            currentTouch.delta = Vector2.zero;
            ProcessTouch(false, true, touchDragThreshold, touchClickThreshold);
            mTouches.Remove(gone[i]);
        }
        currentTouch = null;
    }

    void ProcessMouse()
    {
        Vector2 pos = Input.mousePosition;
        bool held = false;
        for (int b = 0; b < mMouse.Length; ++b) held |= Input.GetMouseButton(b) || Input.GetMouseButtonUp(b);

        // The mouse is only ray-cast when it moved or a button is involved.
        GameObject hit = hoveredObject;
        Vector3 point = lastWorldPosition;
        Camera cam = currentCamera;
        bool any = hit != null;
        bool pressing = false;
        for (int b = 0; b < mMouse.Length; ++b) pressing |= Input.GetMouseButtonDown(b) || mMouse[b].pressed != null;
        if (pos != mMouse[0].pos || pressing || held) any = Raycast(pos, out hit, out point, out cam);

        // Hovering here only sends OnHover, whereas NGUI's UICamera also sends OnTooltip once the
        // hover has lasted its tooltip delay.
        if (!held && hoveredObject != hit)
        {
            GameObject old = hoveredObject;
            hoveredObject = hit;
            if (old != null) Notify(old, "OnHover", false);
            if (hit != null) Notify(hit, "OnHover", true);
        }

        for (int b = 0; b < mMouse.Length; ++b)
        {
            MouseOrTouch t = mMouse[b];
            bool pressed = Input.GetMouseButtonDown(b);
            bool unpressed = Input.GetMouseButtonUp(b);
            t.delta = pressed ? Vector2.zero : pos - t.pos;
            t.lastPos = t.pos;
            t.pos = pos;
            if (!pressed && !unpressed && t.pressed == null) continue;
            currentTouchID = -1 - b;
            currentTouch = t;
            t.current = hit != null ? hit : fallThrough;
            lastTouchPosition = pos;
            if (any) { lastWorldPosition = point; currentCamera = cam; }
            if (pressed) t.pressedCam = currentCamera;
            else if (t.pressed != null && t.pressedCam != null) currentCamera = t.pressedCam;
            ProcessTouch(pressed, unpressed, mouseDragThreshold, mouseClickThreshold);
        }
        currentTouch = null;

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0f && hoveredObject != null) Notify(hoveredObject, "OnScroll", scroll);
    }

    // Finds what the current touch is over and remembers where.
    void Hit(MouseOrTouch t, bool pressed)
    {
        GameObject hit;
        Vector3 point;
        Camera cam;
        lastTouchPosition = t.pos;
        if (Raycast(t.pos, out hit, out point, out cam))
        {
            lastWorldPosition = point;
            currentCamera = cam;
        }
        t.current = hit != null ? hit : fallThrough;
        if (pressed) t.pressedCam = currentCamera;
        else if (t.pressed != null && t.pressedCam != null) currentCamera = t.pressedCam;
    }

    /// <summary>
    /// Handles the current touch: press, drag (past the drag threshold), release, click (when
    /// released over the pressed object and not moved past the click threshold) or drop.
    /// </summary>
    static void ProcessTouch(bool pressed, bool unpressed, float dragThreshold, float clickThreshold)
    {
        MouseOrTouch t = currentTouch;
        if (pressed)
        {
            t.pressStarted = true;
            t.pressed = t.current;
            t.dragged = t.current;
            t.last = t.current;
            t.dragStarted = false;
            t.totalDelta = Vector2.zero;
            t.clickNotification = ClickNotification.Always;
            t.pressTime = Time.realtimeSinceStartup;
            Notify(t.pressed, "OnPress", true);
            selectedObject = t.pressed;
        }
        else if (t.pressed != null && (t.delta.sqrMagnitude > 0f || t.dragStarted))
        {
            t.totalDelta += t.delta;
            Vector2 delta = t.delta;
            isDragging = true;
            if (!t.dragStarted && t.totalDelta.magnitude > dragThreshold)
            {
                t.dragStarted = true;
                delta = t.totalDelta;
                Notify(t.dragged, "OnDragStart", null);
                Notify(t.current, "OnDragOver", t.dragged);
                t.last = t.current;
            }
            if (t.dragStarted)
            {
                if (t.last != t.current)
                {
                    Notify(t.last, "OnDragOut", t.dragged);
                    Notify(t.current, "OnDragOver", t.dragged);
                    t.last = t.current;
                }
                if (delta.sqrMagnitude > 0f) Notify(t.dragged, "OnDrag", delta);
            }
            isDragging = false;
            if (t.totalDelta.magnitude > clickThreshold) t.clickNotification = ClickNotification.None;
        }

        if (unpressed)
        {
            t.pressStarted = false;
            if (t.pressed != null)
            {
                if (t.dragStarted)
                {
                    Notify(t.last, "OnDragOut", t.dragged);
                    Notify(t.dragged, "OnDragEnd", null);
                }
                Notify(t.pressed, "OnPress", false);
                if (t.pressed == t.current)
                {
                    if (t.clickNotification != ClickNotification.None)
                    {
                        float now = Time.realtimeSinceStartup;
                        bool twice = mLastClicked == t.pressed && now - mLastClickTime < DoubleClickTime;
                        // Here one click record is shared by all touches and is cleared after a
                        // double click, whereas NGUI's UICamera times clicks per touch, so every
                        // quick repeat there counts as a double click.
                        mLastClicked = twice ? null : t.pressed;
                        mLastClickTime = now;
                        Notify(t.pressed, "OnClick", null);
                        if (twice) Notify(t.pressed, "OnDoubleClick", null);
                    }
                }
                else if (t.dragStarted)
                {
                    Notify(t.current, "OnDrop", t.dragged);
                }
            }
            t.dragStarted = false;
            t.pressed = null;
            t.dragged = null;
        }
    }

    /// <summary>
    /// The object under a screen position, over all event cameras from the highest camera depth:
    /// the collider hit with the highest widget depth, then the nearest.
    /// </summary>
    static bool Raycast(Vector2 screenPos, out GameObject hit, out Vector3 point, out Camera camera)
    {
        hit = null;
        point = Vector3.zero;
        camera = null;
        for (int c = 0; c < list.Count; ++c)
        {
            UICamera uc = list[c];
            Camera cam = uc != null ? uc.cachedCamera : null;
            if (cam == null || !cam.enabled || !uc.enabled) continue;
            Vector3 vp = cam.ScreenToViewportPoint(new Vector3(screenPos.x, screenPos.y, 0f));
            if (vp.x < 0f || vp.x > 1f || vp.y < 0f || vp.y > 1f) continue;
            Ray ray = cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            int mask = cam.cullingMask & uc.eventReceiverMask;
            float maxDist = uc.rangeDistance > 0f ? uc.rangeDistance : cam.farClipPlane - cam.nearClipPlane;

            int bestDepth = int.MinValue;
            float bestDist = float.MaxValue;
            // Only 3D colliders are tested here, whereas NGUI's UICamera can also ray-cast 2D
            // colliders through Physics2D.
            RaycastHit[] hits = Physics.RaycastAll(ray, maxDist, mask);
            for (int i = 0; i < hits.Length; ++i)
            {
                GameObject go = hits[i].collider.gameObject;
                if (!go.activeInHierarchy || !InsidePanels(go, hits[i].point)) continue;
                int depth = RaycastDepth(go);
                if (depth > bestDepth || (depth == bestDepth && hits[i].distance < bestDist))
                {
                    bestDepth = depth;
                    bestDist = hits[i].distance;
                    hit = go;
                    point = hits[i].point;
                }
            }
            if (hit != null)
            {
                camera = cam;
                return true;
            }
        }
        return false;
    }

    static bool InsidePanels(GameObject go, Vector3 worldPos)
    {
        for (UIPanel p = UIPanel.Find(go.transform); p != null; p = p.parentPanel)
        {
            if (!p.IsVisible(worldPos)) return false;
        }
        return true;
    }

    // The widget's depth with its panel's depth above it, or the lowest such depth among its children.
    static int RaycastDepth(GameObject go)
    {
        UIWidget w = go.GetComponent<UIWidget>();
        if (w != null) return WidgetDepth(w);
        UIWidget[] ws = go.GetComponentsInChildren<UIWidget>();
        if (ws.Length == 0) return 0;
        int depth = int.MaxValue;
        for (int i = 0; i < ws.Length; ++i)
        {
            if (ws[i].enabled) depth = Mathf.Min(depth, WidgetDepth(ws[i]));
        }
        return depth == int.MaxValue ? 0 : depth;
    }

    static int WidgetDepth(UIWidget w)
    {
        UIPanel p = w.panel;
        return p != null ? w.depth + p.depth * 1000 : w.depth;
    }
}
