/*
 * Process-wide registry that routes integer-keyed game events and messages to subscribed
 * delegates. Events and messages each use a static Hashtable, and every key holds one wrapper
 * whose multicast event collects all subscribers. ProcessEvent and ProcessMsg invoke those
 * wrappers, and every message is also passed on to ScriptMgr. GameEventAttacher ties one event
 * subscription to an object's Dispose or finalization.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class MessageDispatcher
{
    public delegate void OnCameraMove( bool bNear );
    public event OnCameraMove m_kOnCameraMoveEvent;

    public delegate void OnClearUI();
    public event OnClearUI m_kOnClearUI;

    public delegate void GameMsgFunc(int iMsgType, MemoryStream kStream);                       // 游戏消息处理函数
    public delegate void GameEventFunc();                                                       //游戏事件委托通用类型

    public delegate void MsgHandlerCBFunc();

    /// <summary>
    /// The wrapper lets a Hashtable hold a multicast delegate per key; raising it with no
    /// subscribers does nothing.
    /// </summary>
    public class EventHandler
    {
        public EventHandler()
        {
        }

        public event GameEventFunc m_kEventHandlerFunc;

        public void HandlerEvent()
        {
            if (m_kEventHandlerFunc != null)
                m_kEventHandlerFunc();
        }
    }

    public class MsgHandler
    {
        public MsgHandler()
        {
        }

        public event GameMsgFunc m_kMsgHandlerFunc;

        public void HandlerMsg(int iMsgType, MemoryStream kStream)
        {
            if (m_kMsgHandlerFunc != null)
                m_kMsgHandlerFunc(iMsgType, kStream);
        }
    };

    private static MessageDispatcher ms_kInstance;
    /// <summary>
    /// Created lazily on first registration. Both tables are static, so they are shared with the
    /// single instance.
    /// </summary>
    private static Hashtable ms_kEventHashtable;
    private static Hashtable ms_kMsgHashtable;
    private MessageDispatcher()
    {
        ms_kMsgHashtable = new Hashtable();
    }

    public static MessageDispatcher Instance()
    {
        if (ms_kInstance == null)
            ms_kInstance = new MessageDispatcher();
        return ms_kInstance;
    }

    public void FireOnClearUI()
    {
        if (m_kOnClearUI != null)
        {
            m_kOnClearUI();
        }
    }

    public void RegeditEventFunc(int iEventType, GameEventFunc Func)
    {
        if (ms_kEventHashtable == null)
            ms_kEventHashtable = new Hashtable();

        // A Hashtable returns null for a missing key instead of throwing, so the first
        // registration creates the wrapper. Registering the same delegate twice makes it run
        // twice, and each removal takes out one copy.
        EventHandler kEventHandler = (EventHandler)ms_kEventHashtable[iEventType];
        if (kEventHandler == null)
        {
            kEventHandler = new EventHandler();

            kEventHandler.m_kEventHandlerFunc += Func;

            ms_kEventHashtable.Add(iEventType, kEventHandler);
        }
        else
        {
            kEventHandler.m_kEventHandlerFunc += Func;
        }
    }

    public void UnRegeditEventFunc(int iEventType, GameEventFunc Func)
    {
        if (ms_kEventHashtable == null)
            return;

        EventHandler kEventHandler = (EventHandler)ms_kEventHashtable[iEventType];
        if (kEventHandler != null)
        {
            // The wrapper stays in the table after its last subscriber is removed; processing that
            // key then invokes nothing.
            kEventHandler.m_kEventHandlerFunc -= Func;
        }
    }

    public void ProcessEvent(int iEventType)
    {
        if (ms_kEventHashtable == null)
            return;
        EventHandler kEventHandler = (EventHandler)ms_kEventHashtable[iEventType];
        if (kEventHandler != null)
            kEventHandler.HandlerEvent();

    }

    public void RegeditMsgFunc(int iMsgType, GameMsgFunc Func)
    {
        if (ms_kMsgHashtable == null)
            ms_kMsgHashtable = new Hashtable();

        MsgHandler kMsgHandler = (MsgHandler)ms_kMsgHashtable[iMsgType];
        if (kMsgHandler == null)
        {
            kMsgHandler = new MsgHandler();

            kMsgHandler.m_kMsgHandlerFunc += Func;

            ms_kMsgHashtable.Add(iMsgType, kMsgHandler);
        }
        else
        {
            kMsgHandler.m_kMsgHandlerFunc += Func;
        }
    }

    public void UnRegeditMsgFunc(int iMsgType, GameMsgFunc Func)
    {
        if (ms_kMsgHashtable == null)
            return;

        MsgHandler kMsgHandler = (MsgHandler)ms_kMsgHashtable[iMsgType];
        if (kMsgHandler != null)
        {
            kMsgHandler.m_kMsgHandlerFunc -= Func;
        }
    }

    public void ProcessMsg(int iMsgType, MemoryStream kStream)
    {
        if (ms_kMsgHashtable == null)
            return;
        MsgHandler kMsgHandler = (MsgHandler)ms_kMsgHashtable[iMsgType];
        if (kMsgHandler != null)
            kMsgHandler.HandlerMsg(iMsgType, kStream);

        // Every message reaches the script layer whether or not a C# handler exists. ToArray
        // copies the whole stream regardless of its position.
        Singleton<ScriptMgr>.Instance().PollSCMessage(iMsgType, kStream == null ? null : kStream.ToArray());
    }

    public void ProcessMsg(int msgType, byte[] data)
    {
        // This overload bypasses C# handlers and goes only to the script layer.
        Singleton<ScriptMgr>.Instance().PollSCMessage(msgType, data);
    }
}

public class GameEventAttacher : System.IDisposable
{
    public MessageDispatcher.GameEventFunc m_EventFunc;
    public int m_iEventType;

    public GameEventAttacher(int iEventType, MessageDispatcher.GameEventFunc Func)
    {
        // Nonpositive types are not registered, and the fields stay at 0 and null, so a later
        // unregister removes nothing.
        if (iEventType <= 0)
            return;
        MessageDispatcher.Instance().RegeditEventFunc(iEventType, Func);
        m_EventFunc = Func;
        m_iEventType = iEventType;
    }

    // Release: the handler stops now, not when the finalizer runs.
    public void Dispose()
    {
        // Suppressing finalization stops the finalizer from unregistering a second time.
        System.GC.SuppressFinalize(this);
        MessageDispatcher.Instance().UnRegeditEventFunc(m_iEventType, m_EventFunc);
        m_EventFunc = null;
        m_iEventType = 0;
    }

    ~GameEventAttacher()
    {
        // Fallback when Dispose was never called. It runs on the finalizer thread at an
        // unspecified time, and the handler keeps firing until then.
        MessageDispatcher.Instance().UnRegeditEventFunc(m_iEventType, m_EventFunc);
        m_EventFunc = null;
        m_iEventType = 0;
    }
}
