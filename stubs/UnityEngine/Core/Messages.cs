// Part of the engine stand-in: finds script messages (Awake, Update, OnClick, ...) by reflection on
// the component's class, any access level, base classes included, cached per type; and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, FixedUpdate, OnDestroy, OnGUI;
        public MethodInfo OnApplicationQuit, OnApplicationPause;
        public bool PerFrame;
    }

    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        public static MessageTable Table(Type type)
        {
            MessageTable t;
            if (s_Tables.TryGetValue(type, out t)) return t;
            t = new MessageTable();
            t.Awake = Find(type, "Awake", 0);
            t.OnEnable = Find(type, "OnEnable", 0);
            t.OnDisable = Find(type, "OnDisable", 0);
            t.Start = Find(type, "Start", 0);
            t.Update = Find(type, "Update", 0);
            t.LateUpdate = Find(type, "LateUpdate", 0);
            t.FixedUpdate = Find(type, "FixedUpdate", 0);
            t.OnDestroy = Find(type, "OnDestroy", 0);
            t.OnGUI = Find(type, "OnGUI", 0);
            t.OnApplicationQuit = Find(type, "OnApplicationQuit", 0);
            t.OnApplicationPause = Find(type, "OnApplicationPause", 1);
            t.PerFrame = t.Update != null || t.LateUpdate != null || t.FixedUpdate != null || t.OnGUI != null;
            s_Tables[type] = t;
            return t;
        }

        static MethodInfo Find(Type type, string name, int paramCount)
        {
            foreach (MethodInfo m in Methods(type, name))
            {
                if (m.GetParameters().Length == paramCount) return m;
            }
            return null;
        }

        // Every method of that name from the class up to (not including) the engine base classes, most derived first.
        public static MethodInfo[] Methods(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Methods[type] = byName;
            }
            MethodInfo[] found;
            if (byName.TryGetValue(name, out found)) return found;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                }
            }
            found = list.ToArray();
            byName[name] = found;
            return found;
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object)
                || t == typeof(ScriptableObject) || t == typeof(object);
        }

        // Calls a lifecycle message, logging what it throws as Unity does.
        public static object Invoke(MethodInfo m, object target, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        // The method that takes the value (or nothing); hasValue says whether a value was given.
        static MethodInfo Match(Type type, string name, object value, bool hasValue)
        {
            MethodInfo zero = null;
            foreach (MethodInfo m in Methods(type, name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (zero == null) zero = m;
                    if (!hasValue) return m;
                }
                else if (ps.Length == 1 && hasValue)
                {
                    Type p = ps[0].ParameterType;
                    if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) return m;
                }
            }
            return zero;
        }

        // Calls the named method on one object; returns its result (null when absent).
        public static object Call(object target, string name, object value, bool hasValue)
        {
            MethodInfo m = Match(target.GetType(), name, value, hasValue);
            if (m == null) return null;
            return Invoke(m, target, m.GetParameters().Length == 0 ? null : new object[] { value });
        }

        static bool SendTo(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.m_Destroyed) continue;
                MethodInfo m = Match(c.GetType(), name, value, hasValue);
                if (m == null) continue;
                received = true;
                Invoke(m, c, m.GetParameters().Length == 0 ? null : new object[] { value });
            }
            return received;
        }

        public static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = go.activeInHierarchy && SendTo(go, name, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        public static void SendUpwards(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            for (Transform t = go.m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (t.m_GameObject.activeInHierarchy && SendTo(t.m_GameObject, name, value, hasValue)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        public static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = BroadcastTo(go, name, value, hasValue);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
            }
        }

        static bool BroadcastTo(GameObject go, string name, object value, bool hasValue)
        {
            if (!go.activeInHierarchy) return false;
            bool received = SendTo(go, name, value, hasValue);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (BroadcastTo(child.m_GameObject, name, value, hasValue)) received = true;
            }
            return received;
        }
    }
}
