// Part of the engine stand-in: Instantiate. Clones a GameObject tree with its components and their
// serialized fields (public or [SerializeField], not [NonSerialized]) as Unity does: references to
// objects inside the cloned tree point at the clones, other object references are kept, arrays,
// lists and [Serializable] classes are copied; fields Unity does not serialize keep the values the
// new component's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)comp != null) go = comp.gameObject;
            if ((object)go == null)
            {
                Object copy = original.CloneAsset();
                copy.m_Name = original.m_Name + "(Clone)";
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject clone = CloneTree(go, map);
            clone.m_Name = go.m_Name + "(Clone)";
            Transform t = clone.m_Transform;
            if ((object)parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldPositionStays && position == null)
                {
                    Vector3 p = go.m_Transform.position;
                    Quaternion r = go.m_Transform.rotation;
                    t.position = p;
                    t.rotation = r;
                }
            }
            else
            {
                t.localPosition = go.m_Transform.position;
                t.localRotation = go.m_Transform.rotation;
            }
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component c = pair.Value as Component;
                if ((object)c != null && !(c is Transform)) CopyFields(pair.Key, c, map);
            }
            bool inScene = (object)parent == null || parent.m_GameObject.m_InScene;
            if (inScene) Register(clone);
            else Adopt(clone, parent.m_GameObject.m_IsAsset);
            EngineLoop.UpdateActivation(clone);
            return (object)comp != null ? map[comp] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.m_Name, false);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            map[src] = go;
            Transform st = src.m_Transform;
            if (st.GetType() != typeof(Transform))
            {
                Transform nt = (Transform)Activator.CreateInstance(st.GetType(), true);
                nt.m_GameObject = go;
                go.m_Components[0] = nt;
                go.m_Transform = nt;
                CopyFields(st, nt, map);
            }
            Transform t = go.m_Transform;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = t;
                t.m_Children.Add(cc.m_Transform);
            }
            return go;
        }

        static void Register(GameObject go)
        {
            EngineLoop.AddToScene(go);
            foreach (Transform c in go.m_Transform.m_Children) Register(c.m_GameObject);
        }

        static void Adopt(GameObject go, bool asset)
        {
            go.m_IsAsset = asset;
            foreach (Transform c in go.m_Transform.m_Children) Adopt(c.m_GameObject, asset);
        }

        // Serialized fields of the class and its bases. The engine stand-in's own component classes
        // (Camera, Renderer, ...) stand for native state that Unity copies whole: all their fields.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour)) list.Add(t.GetField("m_Enabled", FieldFlags));
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
                    || t == typeof(Transform) || t == typeof(ScriptableObject)) continue;
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (engine ? !f.IsStatic && !f.IsLiteral && !typeof(Delegate).IsAssignableFrom(f.FieldType) : IsSerialized(f)) list.Add(f);
                }
            }
            result = list.ToArray();
            s_Fields[type] = result;
            return result;
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.IsPublic) return true;
            return f.IsDefined(typeof(SerializeField), true);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
            {
                object v;
                if (TryCopy(f.GetValue(src), f.FieldType, map, 0, out v)) f.SetValue(dst, v);
            }
        }

        static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = value;
            // Unity's serializer has no null for array, list or [Serializable] class fields, so a
            // Unity clone gets an empty or default-built value there; this copy keeps null.
            if (value == null) return true;
            Object o = value as Object;
            if ((object)o != null)
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            // Unity serializes a plain field by its declared type, so a subclass instance held in
            // a base-class field comes back as the base class; this copy uses the value's own
            // runtime type and never reads the type argument.
            Type vt = value.GetType();
            // Unity leaves fields whose type it cannot serialize, such as object, decimal,
            // DateTime, nullable types or structs without [Serializable], at their constructor
            // values; this copies any value type or string whatever the field is declared as.
            if (vt.IsPrimitive || vt.IsEnum || vt == typeof(string) || vt.IsValueType) return true;
            // Unity's serializer stops at a nesting depth of 10; this copy gives up one level
            // sooner than depth 8, and the field then keeps its constructor value, or gets null
            // when it is a list item.
            if (depth > 7) return false;
            Array arr = value as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return false;
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e;
                    if (TryCopy(arr.GetValue(i), et, map, depth + 1, out e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    object e;
                    list.Add(TryCopy(item, et, map, depth + 1, out e) ? e : null);
                }
                result = list;
                return true;
            }
            if (vt.IsSerializable && !vt.IsGenericType && !(value is IEnumerable) && vt.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(vt, true);
                foreach (FieldInfo f in SerializedFields(vt))
                {
                    object v;
                    if (TryCopy(f.GetValue(value), f.FieldType, map, depth + 1, out v)) f.SetValue(copy, v);
                }
                result = copy;
                return true;
            }
            return false;
        }

        sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public bool Equals(Object a, Object b) { return ReferenceEquals(a, b); }
            public int GetHashCode(Object o) { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o); }
        }
    }
}
