// Stand-in for NGUI's EventDelegate: a callback held in a list (onChange, onFinished, ...), given
// either as a C# delegate or, as prefabs store it, as a target behaviour and a method name.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    public bool oneShot = false;

    [System.NonSerialized] Callback mCachedCallback;

    public EventDelegate() { }

    public EventDelegate(Callback call) { Set(call); }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    public MonoBehaviour target
    {
        get { return mTarget; }
        set { mTarget = value; mCachedCallback = null; }
    }

    public string methodName
    {
        get { return mMethodName; }
        set { mMethodName = value; mCachedCallback = null; }
    }

    public bool isValid
    {
        get { return mCachedCallback != null || (mTarget != null && !string.IsNullOrEmpty(mMethodName)); }
    }

    void Set(Callback call)
    {
        mCachedCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    /// <summary>
    /// Calls the delegate, or the named method without parameters on the target (or on another
    /// component of the target's object).
    /// </summary>
    public bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
        MonoBehaviour owner = mTarget;
        // This stub finds only a method without parameters, while NGUI's EventDelegate also binds
        // methods that take parameters and fills them from its stored parameter list.
        MethodInfo m = owner.GetType().GetMethod(mMethodName, Flags, null, System.Type.EmptyTypes, null);
        if (m == null)
        {
            foreach (MonoBehaviour mb in mTarget.GetComponents<MonoBehaviour>())
            {
                m = mb.GetType().GetMethod(mMethodName, Flags, null, System.Type.EmptyTypes, null);
                if (m != null) { owner = mb; break; }
            }
        }
        if (m == null) return false;
        m.Invoke(owner, null);
        return true;
    }

    const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Calls every delegate of the list, dropping the one-shot ones.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            // An exception thrown by a callback leaves this loop in this stub and stops the rest
            // of the list, whereas NGUI catches and logs it and goes on.
            del.Execute();
            if (i >= list.Count || list[i] != del) continue;
            if (del.oneShot) list.RemoveAt(i);
            else ++i;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].isValid) return true;
        }
        return false;
    }

    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        list.Clear();
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    /// <summary>
    /// Adds the callback unless the list has it already.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].mCachedCallback == callback) return list[i];
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].mCachedCallback == callback)
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
