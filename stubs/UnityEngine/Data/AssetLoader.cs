// Part of the engine stand-in: reads the placeholder assets that Resources (and AssetBundle) serve.
// An asset "<path>" is the file "<path>.<ext>" under the root folder (looked up case-insensitively):
//
//   .prefab   JSON of one GameObject tree, loaded as an inactive template (outside the scene, never
//             awake) that Instantiate clones:
//               { "name": "Root", "active": true, "layer": 5, "tag": "Untagged",
//                 "pos": [0,0,0], "rot": [0,0,0], "scale": [1,1,1],
//                 "components": [ { "type": "UILabel", "enabled": true,
//                                   "fields": { "text": "Hi", "width": 100, "color": [1,1,1,1],
//                                               "m_kButton": "@Btn/Start", "m_kTex": "res:UI/Texture/x" } } ],
//                 "children": [ { "name": "Btn", "children": [ { "name": "Start" } ] } ] }
//             Every key is optional ("name" defaults to the file name, "active" to true, "tag" to
//             "Untagged"). "rot" is Euler angles in degrees. "type" is a class name, short or full,
//             found across the loaded assemblies (the game's classes included).
//             "fields" sets fields by name (any access level, base classes included; Unity serializes
//             only public and [SerializeField] fields, and Instantiate copies only those, so others
//             are refused with a warning); an engine stand-in component may be given properties too.
//             Values: numbers, strings, bools; enums by name ("A|B" for flags) or number; [x,y],
//             [x,y,z], [x,y,z,w] for Vector2/3/4; [r,g,b] or [r,g,b,a] for Color/Color32 (0..1);
//             [x,y,z] Euler degrees for Quaternion; [x,y,w,h] for Rect; arrays for T[] and List<T>;
//             objects for [Serializable] classes and structs (the lists and arrays of scripts and of
//             such objects left out come out empty, as Unity's serializer gives them; AnimationCurve: {"keys": [{"time": 0,
//             "value": 0, "inTangent": 0, "outTangent": 0}, ...]});
//             "@path": a GameObject of the same prefab by path from the root ("@" alone is the root),
//             given as the field's type: GameObject, Transform or the Component of that type on it;
//             "res:path": another asset through Resources.Load with the field's type.
//   .asset    JSON of a ScriptableObject: { "type": "ClassName", "fields": { ... } } (same values).
//   .png      Texture2D (PngCodec.cs).
//   .mat      Material JSON: {"shader": "...", "color": [r,g,b,a], "textures": {"_MainTex": "res:path"}}.
//   .txt .bytes .lua .json .xml .csv .html .htm .yaml .fnt
//             TextAsset (text and bytes of the file).
// Loaded assets are cached per path until Resources.UnloadAsset or EngineLoop.Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using LitJson;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        static readonly string[] s_TextExtensions = { ".txt", ".bytes", ".lua", ".json", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static void ClearCache() { s_Cache.Clear(); }

        internal static void Forget(Object asset)
        {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> p in s_Cache)
            {
                if (ReferenceEquals(p.Value, asset)) keys.Add(p.Key);
            }
            foreach (string k in keys) s_Cache.Remove(k);
        }

        // The asset at root/path whose kind suits the type, or null.
        public static Object Load(string root, string path, Type type)
        {
            if (string.IsNullOrEmpty(path) || type == null) return null;
            path = path.Replace('\\', '/').Trim('/');
            foreach (string file in Candidates(root, path))
            {
                Object asset = LoadFile(file, type);
                if ((object)asset != null) return asset;
            }
            return Placeholder(path, type);
        }

        // Missing art asked for by its type is a blank placeholder (the art stand-ins add their types here);
        // anything else that is missing is null, as in Unity.
        static Object Placeholder(string path, Type type)
        {
            if (type != typeof(Font) && type != typeof(AudioClip)) return null;
            Object asset;
            if (!s_Cache.TryGetValue(path, out asset) || !type.IsInstanceOfType(asset))
            {
                string name = Path.GetFileName(path);
                // A clip is one second of silence.
                s_Cache[path] = asset = type == typeof(Font) ? (Object)new Font(name) : AudioClip.Create(name, 44100, 1, 44100, false);
            }
            return asset;
        }

        public static Object[] LoadAll(string root, string path, Type type)
        {
            List<Object> found = new List<Object>();
            string dir = ResolveCaseInsensitive(root, path.Replace('\\', '/').Trim('/'));
            if (dir != null && Directory.Exists(dir))
            {
                List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                {
                    Object o = LoadFile(f, type);
                    if ((object)o != null) found.Add(o);
                }
            }
            else
            {
                Object o = Load(root, path, type);
                if ((object)o != null) found.Add(o);
            }
            Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        // Files named path.<ext> in the folder of path, matched case-insensitively.
        static IEnumerable<string> Candidates(string root, string path)
        {
            int slash = path.LastIndexOf('/');
            string dir = slash < 0 ? root : ResolveCaseInsensitive(root, path.Substring(0, slash));
            string stem = slash < 0 ? path : path.Substring(slash + 1);
            if (dir == null || !Directory.Exists(dir)) yield break;
            string[] files = Directory.GetFiles(dir);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string f in files)
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(f), stem, StringComparison.Ordinal)) yield return f;
            }
            foreach (string f in files)
            {
                string n = Path.GetFileNameWithoutExtension(f);
                if (!string.Equals(n, stem, StringComparison.Ordinal) && string.Equals(n, stem, StringComparison.OrdinalIgnoreCase)) yield return f;
            }
        }

        static string ResolveCaseInsensitive(string root, string relative)
        {
            string dir = root;
            if (relative.Length == 0) return dir;
            foreach (string part in relative.Split('/'))
            {
                if (part.Length == 0) continue;
                string exact = Path.Combine(dir, part);
                if (Directory.Exists(exact))
                {
                    dir = exact;
                    continue;
                }
                if (!Directory.Exists(dir)) return null;
                string match = null;
                foreach (string d in Directory.GetDirectories(dir))
                {
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase))
                    {
                        match = d;
                        break;
                    }
                }
                if (match == null) return null;
                dir = match;
            }
            return dir;
        }

        // Reads one file as an asset if its kind suits the requested type (cached per file).
        internal static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            Object asset;
            if (!s_Cache.TryGetValue(file, out asset) || asset.m_Destroyed)
            {
                asset = ReadFile(file, ext);
                if ((object)asset == null) return null;
                s_Cache[file] = asset;
            }
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if ((object)go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        static Object ReadFile(string file, string ext)
        {
            if (!IsAssetExtension(ext)) return null;
            return ReadBytes(Path.GetFileNameWithoutExtension(file), ext, File.ReadAllBytes(file));
        }

        // An asset from the bytes of a file with that extension (Resources and AssetBundle both come here).
        internal static Object ReadBytes(string name, string ext, byte[] data)
        {
            if (Array.IndexOf(s_TextExtensions, ext) >= 0) return new TextAsset(name, data);
            switch (ext)
            {
                case ".prefab": return LoadPrefab(name, Text(data));
                case ".asset": return LoadScriptable(name, Text(data));
                case ".png": return Texture2D.FromPng(name, data);
                case ".mat": return Material.FromJson(name, Text(data));
            }
            return null;
        }

        internal static bool IsAssetExtension(string ext)
        {
            return Array.IndexOf(s_TextExtensions, ext) >= 0 || ext == ".prefab" || ext == ".asset" || ext == ".png" || ext == ".mat";
        }

        static string Text(byte[] data) { return new TextAsset("", data).text; }

        // ---- prefabs ----

        internal static GameObject LoadPrefab(string name, string json)
        {
            JsonData data = JsonMapper.ToObject(json);
            List<KeyValuePair<Component, JsonData>> pending = new List<KeyValuePair<Component, JsonData>>();
            GameObject root = BuildNode(data, name, null, pending);
            foreach (KeyValuePair<Component, JsonData> p in pending)
            {
                SetFields(p.Key, p.Value, root, p.Key.GetType().Name);
            }
            return root;
        }

        static GameObject BuildNode(JsonData node, string defaultName, Transform parent, List<KeyValuePair<Component, JsonData>> pending)
        {
            GameObject go = new GameObject(Has(node, "name") ? (string)node["name"] : defaultName, false);
            go.m_IsAsset = true;
            if (Has(node, "active")) go.m_ActiveSelf = (bool)node["active"];
            if (Has(node, "layer")) go.m_Layer = (int)node["layer"];
            if (Has(node, "tag")) go.m_Tag = (string)node["tag"];
            Transform t = go.m_Transform;
            if ((object)parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            if (Has(node, "pos")) t.localPosition = (Vector3)Convert(node["pos"], typeof(Vector3), null, "pos");
            if (Has(node, "rot")) t.localRotation = (Quaternion)Convert(node["rot"], typeof(Quaternion), null, "rot");
            if (Has(node, "scale")) t.localScale = (Vector3)Convert(node["scale"], typeof(Vector3), null, "scale");
            if (Has(node, "components"))
            {
                foreach (JsonData c in node["components"])
                {
                    string typeName = (string)c["type"];
                    Type type = EngineLoop.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                    {
                        Debug.LogError("Prefab " + go.m_Name + ": unknown component type " + typeName);
                        continue;
                    }
                    Component comp;
                    if (typeof(Transform).IsAssignableFrom(type))
                    {
                        comp = go.AddComponent(type);
                    }
                    else
                    {
                        comp = (Component)Activator.CreateInstance(type, true);
                        comp.m_GameObject = go;
                        go.m_Components.Add(comp);
                        if (comp is MonoBehaviour) FillEmptyCollections(comp);
                    }
                    Behaviour b = comp as Behaviour;
                    if ((object)b != null && Has(c, "enabled")) b.m_Enabled = (bool)c["enabled"];
                    if (Has(c, "fields")) pending.Add(new KeyValuePair<Component, JsonData>(comp, c["fields"]));
                }
            }
            if (Has(node, "children"))
            {
                foreach (JsonData child in node["children"]) BuildNode(child, "GameObject", t, pending);
            }
            return go;
        }

        static Object LoadScriptable(string name, string json)
        {
            JsonData data = JsonMapper.ToObject(json);
            Type type = EngineLoop.FindType((string)data["type"]);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("Asset " + name + ": unknown ScriptableObject type " + (string)data["type"]);
                return null;
            }
            ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
            o.m_Name = name;
            if (Has(data, "fields")) SetFields(o, data["fields"], null, name);
            MessageTable t = Messages.Table(type);
            Messages.Invoke(t.Awake, o, null);
            Messages.Invoke(t.OnEnable, o, null);
            return o;
        }

        static bool Has(JsonData d, string key)
        {
            return d != null && d.IsObject && ((IDictionary)d).Contains(key) && d[key] != null;
        }

        // ---- field values ----

        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static void SetFields(object target, JsonData fields, GameObject root, string where)
        {
            Type type = target.GetType();
            foreach (string key in ((IDictionary)fields).Keys)
            {
                JsonData value = fields[key];
                FieldInfo f = null;
                for (Type t = type; t != null && f == null; t = t.BaseType) f = t.GetField(key, Flags);
                try
                {
                    if (f != null)
                    {
                        if (f.DeclaringType.Assembly != typeof(Object).Assembly && !ObjectCloner.IsSerialized(f))
                        {
                            Debug.LogWarning(where + ": field " + key + " is not serialized (public or [SerializeField]); not set");
                            continue;
                        }
                        f.SetValue(target, Convert(value, f.FieldType, root, where + "." + key));
                        continue;
                    }
                    PropertyInfo p = type.GetProperty(key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    if (p != null && p.CanWrite)
                    {
                        p.SetValue(target, Convert(value, p.PropertyType, root, where + "." + key), null);
                        continue;
                    }
                    Debug.LogWarning(where + ": no field " + key);
                }
                catch (Exception e)
                {
                    Debug.LogError(where + ": cannot set " + key + ": " + e.Message);
                }
            }
        }

        static float F(JsonData d, int i) { return d.Count > i ? ToFloat(d[i]) : 0f; }

        static float ToFloat(JsonData d)
        {
            if (d.IsDouble) return (float)(double)d;
            if (d.IsInt) return (int)d;
            if (d.IsLong) return (long)d;
            return float.Parse(d.ToString(), CultureInfo.InvariantCulture);
        }

        internal static object Convert(JsonData v, Type t, GameObject root, string where)
        {
            if (v == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (v.IsString)
            {
                string s = (string)v;
                if (typeof(Object).IsAssignableFrom(t) || t.IsInterface) return Reference(s, t, root, where);
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return ParseEnum(s, t);
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            }
            if (v.IsBoolean) return System.Convert.ChangeType((bool)v, t, CultureInfo.InvariantCulture);
            if (v.IsInt || v.IsLong || v.IsDouble)
            {
                double d = v.IsDouble ? (double)v : v.IsLong ? (long)v : (int)v;
                if (t.IsEnum) return Enum.ToObject(t, (long)d);
                if (t == typeof(object)) return d;
                return System.Convert.ChangeType(d, t, CultureInfo.InvariantCulture);
            }
            if (v.IsArray)
            {
                if (t == typeof(Vector2)) return new Vector2(F(v, 0), F(v, 1));
                if (t == typeof(Vector3)) return new Vector3(F(v, 0), F(v, 1), F(v, 2));
                if (t == typeof(Vector4)) return new Vector4(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (t == typeof(Quaternion)) return Quaternion.Euler(F(v, 0), F(v, 1), F(v, 2));
                if (t == typeof(Rect)) return new Rect(F(v, 0), F(v, 1), F(v, 2), F(v, 3));
                if (t == typeof(Color) || t == typeof(Color32))
                {
                    Color c = new Color(F(v, 0), F(v, 1), F(v, 2), v.Count > 3 ? F(v, 3) : 1f);
                    return t == typeof(Color) ? (object)c : (Color32)c;
                }
                if (t.IsArray)
                {
                    Type et = t.GetElementType();
                    Array arr = Array.CreateInstance(et, v.Count);
                    for (int i = 0; i < v.Count; i++) arr.SetValue(Convert(v[i], et, root, where), i);
                    return arr;
                }
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    Type et = t.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(t);
                    for (int i = 0; i < v.Count; i++) list.Add(Convert(v[i], et, root, where));
                    return list;
                }
                throw new ArgumentException("an array does not fit " + t.Name);
            }
            if (v.IsObject)
            {
                object o = Activator.CreateInstance(t, true);
                SetFields(o, v, root, where);
                FillEmptyCollections(o);
                return o;
            }
            throw new ArgumentException("unsupported value for " + t.Name);
        }

        // Unity's serializer leaves no serialized list or array of a script or [Serializable] object null.
        static void FillEmptyCollections(object o)
        {
            foreach (FieldInfo f in ObjectCloner.SerializedFields(o.GetType()))
            {
                bool isList = f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>);
                if ((f.FieldType.IsArray || isList) && f.GetValue(o) == null && ObjectCloner.IsSerialized(f))
                {
                    f.SetValue(o, isList ? Activator.CreateInstance(f.FieldType) : Array.CreateInstance(f.FieldType.GetElementType(), 0));
                }
            }
        }

        static object ParseEnum(string s, Type t)
        {
            long bits = 0;
            foreach (string part in s.Split('|'))
            {
                bits |= System.Convert.ToInt64(Enum.Parse(t, part.Trim(), true), CultureInfo.InvariantCulture);
            }
            return Enum.ToObject(t, bits);
        }

        // "@path" inside the prefab, "res:path" through Resources.Load, as the field's type.
        static object Reference(string s, Type t, GameObject root, string where)
        {
            if (s.StartsWith("res:"))
            {
                Object asset = Resources.Load(s.Substring(4), typeof(Object).IsAssignableFrom(t) ? t : typeof(Object));
                if ((object)asset == null) Debug.LogWarning(where + ": asset " + s.Substring(4) + " not found");
                return asset;
            }
            if (s.StartsWith("@") && (object)root != null)
            {
                Transform tr = s.Length == 1 ? root.m_Transform : root.m_Transform.Find(s.Substring(1));
                if ((object)tr == null)
                {
                    Debug.LogWarning(where + ": no object " + s + " in the prefab");
                    return null;
                }
                if (t == typeof(GameObject) || t == typeof(Object)) return tr.m_GameObject;
                Component c = tr.m_GameObject.GetComponent(t);
                if ((object)c == null) Debug.LogWarning(where + ": no " + t.Name + " on " + s);
                return c;
            }
            throw new ArgumentException("a reference must be \"@path\" or \"res:path\"");
        }
    }
}
