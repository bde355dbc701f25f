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
    bool[] mListen = new bool[11];

    private void OnDisable()
    {
        m_PressState = PressState.Release;
    }

    /// <summary>
    /// Handlers read mFlag.key, so the component is expected to be obtained through Get, which sets
    /// mFlag.
    /// </summary>
    void OnClick() { if (mListen[0]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] {mFlag.key, 0, gameObject }); }
    void OnDoubleClick() { if (mListen[1]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 1, gameObject }); }
    void OnPress(bool isPressed) 
    {
        if (mListen[2]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 2, gameObject, isPressed});
        if (mListen[9])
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
    void OnDragStart() { if (mListen[3]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 3, gameObject }); }
    void OnDrag(Vector2 delta) 
    {
        if (mListen[4]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 4, gameObject, delta.x, delta.y }); 
        if(mListen[9])
        {
            // Any drag cancels a pending long press.
            m_PressState = PressState.Release;
        }
        
    }
    /// <summary>
    /// Drag over and drag out send the other object in place of this one, while drop sends both.
    /// </summary>
    void OnDragOver(GameObject go) { if (mListen[5]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 5, go }); }
    void OnDragOut(GameObject go) { if (mListen[6]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 6, go }); }
    void OnDragEnd() { if (mListen[7]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 7, gameObject }); }
    void OnDrop(GameObject go) { if (mListen[8]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 8, gameObject, go }); }    
    void OnSelect(bool status) { if (mListen[10]) Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 10, gameObject, status }); }    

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
        if (mListen[9] && m_PressState == PressState.Press && m_fLongPressTime < Time.time)
        {
            Singleton<ScriptMgr>.Instance().OnUiEvent(new object[] { mFlag.key, 9, gameObject });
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
