/*
 * Forwards NGUI touch events to the script manager, but only for the event indexes a script
 * enabled through AddListen. Each event is sent as an object array holding the script key, the
 * event index, the sender and any event data. Get attaches the component and assigns its key once;
 * the key is queued for unregistering when the holder is garbage collected. Long presses are built
 * from OnPress and Update with a half-second deadline.
 */
using UnityEngine;

/// <summary>
/// UI触屏相应事件。
/// </summary>

public class UIEventListenerLua : MonoBehaviour
{
    private enum PressState
    {
        Release = 0,
        Press = 1,
        LongPress = 2,
    }

    private LuaFlag mFlag;

    private PressState m_PressState = PressState.Release;
    private float m_fLongPressTime;
    private const float LongPressTime = 0.5f;        // 长按时长，0.5秒

    /// <summary>
    /// One flag per event index from 0 to 10; index 9 is the built-up long press.
    /// </summary>
    bool[] mListen = new bool[(int)UIEventType.Max];

    private void OnDisable()
    {
        m_PressState = PressState.Release;
    }

    /// <summary>
    /// Handlers read mFlag.key, so the component is expected to be obtained through Get, which sets
    /// mFlag.
    /// </summary>
    void OnClick() { if (mListen[(int)UIEventType.Click]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] {mFlag.key, (int)UIEventType.Click, gameObject }); }
    void OnDoubleClick() { if (mListen[(int)UIEventType.DoubleClick]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.DoubleClick, gameObject }); }
    void OnPress(bool isPressed) 
    {
        if (mListen[(int)UIEventType.Press]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.Press, gameObject, isPressed});
        if (mListen[(int)UIEventType.LongPress])
        {
            // The deadline restarts on every press or release while long press is being listened
            // for.
            m_fLongPressTime = Time.time + LongPressTime;
            if (isPressed)
            {
                if (m_PressState != PressState.Press)
                {
                    m_PressState = PressState.Press;
                }
            }
            else
            {
                m_PressState = PressState.Release;
            }
        }        
    }
    void OnDragStart() { if (mListen[(int)UIEventType.DragStart]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.DragStart, gameObject }); }
    void OnDrag(Vector2 delta) 
    {
        if (mListen[(int)UIEventType.Drag]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.Drag, gameObject, delta.x, delta.y }); 
        if(mListen[(int)UIEventType.LongPress])
        {
            // Any drag cancels a pending long press.
            m_PressState = PressState.Release;
        }
        
    }
    /// <summary>
    /// Drag over and drag out send the other object in place of this one, while drop sends both.
    /// </summary>
    void OnDragOver(GameObject go) { if (mListen[(int)UIEventType.DragOver]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.DragOver, go }); }
    void OnDragOut(GameObject go) { if (mListen[(int)UIEventType.DragOut]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.DragOut, go }); }
    void OnDragEnd() { if (mListen[(int)UIEventType.DragEnd]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.DragEnd, gameObject }); }
    void OnDrop(GameObject go) { if (mListen[(int)UIEventType.Drop]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.Drop, gameObject, go }); }    
    void OnSelect(bool status) { if (mListen[(int)UIEventType.Select]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.Select, gameObject, status }); }    

    /// <summary>
    /// 添加监听
    /// </summary>
    public int AddListen(UIEventType type)
    {
        if ((int)type >= 0 && (int)type < mListen.Length)
        {
            mListen[(int)type] = true;
        }
        return mFlag.key;
    }

    void Update()
    {
        if (mListen[(int)UIEventType.LongPress] && m_PressState == PressState.Press && m_fLongPressTime < Time.time)
        {
            Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, (int)UIEventType.LongPress, gameObject });
            // Moving to LongPress fires the event only once per press, until the next release and
            // press.
            m_PressState = PressState.LongPress;
        }
    }

    public static UIEventListenerLua Get(GameObject go)
    {
        UIEventListenerLua listener = go.GetComponent<UIEventListenerLua>();
        if (listener == null) listener = go.AddComponent<UIEventListenerLua>();
        if (listener.mFlag == null) listener.mFlag = new LuaFlag(Singleton<ScriptMgr>.Instance().GetFreeKey());
        return listener;
    }

    private class LuaFlag 
    {
        public int key = 0;

        public LuaFlag(int k)
        {
            key = k;
        }

        /// <summary>
        /// Runs when the garbage collector finalises the flag; key 0 is never queued.
        /// </summary>
        ~LuaFlag() 
        {
            if (key != 0)
                Singleton<ScriptMgr>.Instance().AddUnregisterItem(key);
        }
    }
}
