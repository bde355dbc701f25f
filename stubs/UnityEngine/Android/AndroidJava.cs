// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass. There is no device and no Java:
// calls on a class with no handler do nothing and return defaults (null for objects). A Java-side
// stand-in plugs in per class name:
//     AndroidJavaClass.Register("com.example.Sdk", new MyHandler());   // MyHandler : AndroidJavaHandler
// Then new AndroidJavaObject("com.example.Sdk", args) calls handler.Construct(obj, args), and
// Call/CallStatic/Get/Set/GetStatic/SetStatic on objects and classes of that name call the
// handler's methods of the same name. What a handler returns is converted to the type asked for
// (null gives the default); a handler gives back Java objects as new AndroidJavaObject(className).
// Registrations survive EngineLoop.Reset; Register(name, null) removes one.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    // Base of a Java-side stand-in: override what the Java class answers. Static members get a null obj.
    public class AndroidJavaHandler
    {
        public virtual void Construct(AndroidJavaObject obj, object[] args) { }
        public virtual object Call(AndroidJavaObject obj, string methodName, Type returnType, object[] args) { return null; }
        public virtual object CallStatic(string methodName, Type returnType, object[] args) { return null; }
        public virtual object Get(AndroidJavaObject obj, string fieldName, Type fieldType) { return null; }
        public virtual void Set(AndroidJavaObject obj, string fieldName, object value) { }
        public virtual object GetStatic(string fieldName, Type fieldType) { return null; }
        public virtual void SetStatic(string fieldName, object value) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        static readonly Dictionary<string, AndroidJavaHandler> s_Handlers = new Dictionary<string, AndroidJavaHandler>();

        readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) : this(className)
        {
            AndroidJavaHandler h = Handler;
            if (h != null) h.Construct(this, args ?? new object[0]);
        }

        // A reference to a class or to an object made by a handler (no constructor call).
        internal AndroidJavaObject(string className)
        {
            m_ClassName = (className ?? "").Replace('/', '.');
        }

        internal static void SetHandler(string className, AndroidJavaHandler handler)
        {
            className = className.Replace('/', '.');
            if (handler == null) s_Handlers.Remove(className);
            else s_Handlers[className] = handler;
        }

        AndroidJavaHandler Handler
        {
            get
            {
                AndroidJavaHandler h;
                return s_Handlers.TryGetValue(m_ClassName, out h) ? h : null;
            }
        }

        // The Java class name of the object (stand-in: the name it was made with).
        public string ClassName { get { return m_ClassName; } }

        static object[] Args(object[] args) { return args ?? new object[] { null }; }

        static T To<T>(object v)
        {
            if (v == null) return default(T);
            if (v is T) return (T)v;
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Call(string methodName, params object[] args)
        {
            AndroidJavaHandler h = Handler;
            if (h != null) h.Call(this, methodName, typeof(void), Args(args));
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            AndroidJavaHandler h = Handler;
            return h != null ? To<ReturnType>(h.Call(this, methodName, typeof(ReturnType), Args(args))) : default(ReturnType);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            AndroidJavaHandler h = Handler;
            if (h != null) h.CallStatic(methodName, typeof(void), Args(args));
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            AndroidJavaHandler h = Handler;
            return h != null ? To<ReturnType>(h.CallStatic(methodName, typeof(ReturnType), Args(args))) : default(ReturnType);
        }

        public FieldType Get<FieldType>(string fieldName)
        {
            AndroidJavaHandler h = Handler;
            return h != null ? To<FieldType>(h.Get(this, fieldName, typeof(FieldType))) : default(FieldType);
        }

        public void Set<FieldType>(string fieldName, FieldType val)
        {
            AndroidJavaHandler h = Handler;
            if (h != null) h.Set(this, fieldName, val);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            AndroidJavaHandler h = Handler;
            return h != null ? To<FieldType>(h.GetStatic(fieldName, typeof(FieldType))) : default(FieldType);
        }

        public void SetStatic<FieldType>(string fieldName, FieldType val)
        {
            AndroidJavaHandler h = Handler;
            if (h != null) h.SetStatic(fieldName, val);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        // Plugs a Java-side stand-in in for the class name (null removes it).
        public static void Register(string className, AndroidJavaHandler handler) { SetHandler(className, handler); }
    }
}
