// Stand-in for UnityEngine.ScriptableObject: data objects outside the scene (Awake/OnEnable on creation).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            MessageTable t = Messages.Table(type);
            Messages.Invoke(t.Awake, o, null);
            Messages.Invoke(t.OnEnable, o, null);
            return o;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type type = EngineLoop.FindType(className);
            // Unity logs a message when no script has that name; this line itself logs nothing
            // before returning null.
            return type != null ? CreateInstance(type) : null;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }
    }
}
