// Stand-in for NGUI's UIEventListener, with this project's onLongPress: turns the messages that
// UICamera sends to its object (OnClick, OnPress, ...) into delegate calls. A long press is a press
// held for LongPressTime seconds without a drag; it fires once, and the release still clicks.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void ObjectDelegate(GameObject go, GameObject obj);
    public delegate void KeyCodeDelegate(GameObject go, KeyCode key);

    /// <summary>
    /// Seconds a press must be held to count as a long press (as the game's UIEventListenerLua).
    /// </summary>
    public const float LongPressTime = 0.5f;

    public object parameter;

    public VoidDelegate onSubmit;
    public VoidDelegate onClick;
    public VoidDelegate onDoubleClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public BoolDelegate onSelect;
    public FloatDelegate onScroll;
    public VoidDelegate onDragStart;
    public VectorDelegate onDrag;
    public VoidDelegate onDragOver;
    public VoidDelegate onDragOut;
    public VoidDelegate onDragEnd;
    public ObjectDelegate onDrop;
    public KeyCodeDelegate onKey;
    public VoidDelegate onLongPress;

    bool mPressed = false;
    float mPressTime = 0f;

    void OnSubmit() { if (onSubmit != null) onSubmit(gameObject); }
    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnDoubleClick() { if (onDoubleClick != null) onDoubleClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnSelect(bool selected) { if (onSelect != null) onSelect(gameObject, selected); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }
    void OnDragOver(GameObject go) { if (onDragOver != null) onDragOver(gameObject); }
    void OnDragOut(GameObject go) { if (onDragOut != null) onDragOut(gameObject); }
    void OnDragEnd() { if (onDragEnd != null) onDragEnd(gameObject); }
    void OnDrop(GameObject go) { if (onDrop != null) onDrop(gameObject, go); }
    void OnKey(KeyCode key) { if (onKey != null) onKey(gameObject, key); }

    void OnPress(bool isPressed)
    {
        mPressed = isPressed;
        mPressTime = Time.realtimeSinceStartup;
        if (onPress != null) onPress(gameObject, isPressed);
    }

    void OnDragStart()
    {
        // A drag cancels the pending long press.
        mPressed = false;
        if (onDragStart != null) onDragStart(gameObject);
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null) onDrag(gameObject, delta);
    }

    void OnDisable()
    {
        mPressed = false;
    }

    void Update()
    {
        if (mPressed && Time.realtimeSinceStartup - mPressTime >= LongPressTime)
        {
            mPressed = false;
            if (onLongPress != null) onLongPress(gameObject);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
