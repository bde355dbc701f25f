/*
 * Keeps one combined delegate per MessageName in a static dictionary. AddListener routes through
 * _Add, which refuses, with a logged error, a callback whose delegate type differs from the
 * listeners already stored under that name. RemoveListener routes through _Remove, which drops the
 * entry once its last listener is gone. Broadcast reads the entry through _Get cast to the Action
 * type built from its own generic arguments, so a type mismatch finds nothing and calls nothing.
 */
using System;
using System.Collections.Generic;

public enum MessageName
{
    MN_SceneChanged,
    MN_DestroyLoading,
    MN_PARSE_SERVER_INFO_END,
    MN_RELOAD_LOGIN_VIEW,
    MN_SELECT_SERVER,
    MN_NOTIFY_UPDATE_UAB,
    MN_NOTIFY_LOGIN_FAIL,
    MN_SoldireDead,
    MN_CITY_FADE_IN,
    MN_CAPTURE_SCREEN,
    MN_CAPTURE_FULLSCREEN,
    MN_CAPTURE_SCREEN_SUCCESS,
}

/// <summary>
/// 消息: typed listeners keyed by MessageName. Broadcast calls the listeners whose argument types
/// match the broadcast's.
/// </summary>
public static class MessageHelper
{
    /// <summary>
    /// Holds one multicast delegate per name, and all delegates under a name share one concrete
    /// type, which _Add enforces.
    /// </summary>
    static Dictionary<MessageName, Delegate> ms_kListeners = new Dictionary<MessageName, Delegate>();

    /// <summary>
    /// TryGetValue leaves d null for a new name, and Delegate.Combine(null, callback) returns
    /// callback alone, so the first listener fixes the type.
    /// </summary>
    static void _Add(MessageName name, Delegate callback)
    {
        Delegate d;
        ms_kListeners.TryGetValue(name, out d);
        // Example: a name holding Action<int> rejects an Action<string> listener here, before
        // Delegate.Combine could throw on the mismatched types.
        if (d != null && d.GetType() != callback.GetType())
        {
            UnityEngine.Debug.LogError(string.Format("MessageHelper: {0} has listeners of type {1}, not {2}", name, d.GetType(), callback.GetType()));
            return;
        }
        // Adding the same callback twice stores it twice, so one broadcast calls it twice.
        ms_kListeners[name] = Delegate.Combine(d, callback);
    }

    static void _Remove(MessageName name, Delegate callback)
    {
        Delegate d;
        if (ms_kListeners.TryGetValue(name, out d))
        {
            // Delegate.Remove takes out the last occurrence of callback; a callback that is not
            // present leaves d unchanged.
            d = Delegate.Remove(d, callback);
            // With no listener left the key is dropped, so the next _Add starts fresh and may set
            // a different type.
            if (d == null)
            {
                ms_kListeners.Remove(name);
            }
            else
            {
                ms_kListeners[name] = d;
            }
        }
    }

    /// <summary>
    /// The as-cast turns both a missing name and a listener type other than T into null.
    /// </summary>
    static T _Get<T>(MessageName name) where T : class
    {
        Delegate d;
        ms_kListeners.TryGetValue(name, out d);
        return d as T;
    }

    public static void AddListener(MessageName name, Action callback) { _Add(name, callback); }
    public static void AddListener<T>(MessageName name, Action<T> callback) { _Add(name, callback); }
    public static void AddListener<T, U>(MessageName name, Action<T, U> callback) { _Add(name, callback); }
    public static void AddListener<T, U, V>(MessageName name, Action<T, U, V> callback) { _Add(name, callback); }
    public static void AddListener<T, U, V, W>(MessageName name, Action<T, U, V, W> callback) { _Add(name, callback); }

    public static void RemoveListener(MessageName name, Action callback) { _Remove(name, callback); }
    public static void RemoveListener<T>(MessageName name, Action<T> callback) { _Remove(name, callback); }
    public static void RemoveListener<T, U>(MessageName name, Action<T, U> callback) { _Remove(name, callback); }
    public static void RemoveListener<T, U, V>(MessageName name, Action<T, U, V> callback) { _Remove(name, callback); }
    public static void RemoveListener<T, U, V, W>(MessageName name, Action<T, U, V, W> callback) { _Remove(name, callback); }

    /// <summary>
    /// The delegate is read once and delegates are immutable, so listeners added or removed during
    /// the call take effect on the next broadcast.
    /// </summary>
    public static void Broadcast(MessageName name)
    {
        Action a = _Get<Action>(name);
        if (a != null) a();
    }

    /// <summary>
    /// The type comes from the call: Broadcast(name, 5) looks for Action&lt;int&gt;, so listeners
    /// stored as Action&lt;long&gt; or Action&lt;object&gt; are not called.
    /// </summary>
    public static void Broadcast<T>(MessageName name, T arg1)
    {
        Action<T> a = _Get<Action<T>>(name);
        if (a != null) a(arg1);
    }

    public static void Broadcast<T, U>(MessageName name, T arg1, U arg2)
    {
        Action<T, U> a = _Get<Action<T, U>>(name);
        if (a != null) a(arg1, arg2);
    }

    public static void Broadcast<T, U, V>(MessageName name, T arg1, U arg2, V arg3)
    {
        Action<T, U, V> a = _Get<Action<T, U, V>>(name);
        if (a != null) a(arg1, arg2, arg3);
    }

    public static void Broadcast<T, U, V, W>(MessageName name, T arg1, U arg2, V arg3, W arg4)
    {
        Action<T, U, V, W> a = _Get<Action<T, U, V, W>>(name);
        if (a != null) a(arg1, arg2, arg3, arg4);
    }
}
