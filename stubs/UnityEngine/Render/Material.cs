// Stand-in for UnityEngine.Shader and Material: named shaders and the property values and keywords
// a material holds (nothing is drawn). Shader.Find gives a shader of any name (one object a name).
// The ".mat" asset: JSON {"shader": "Unlit/Texture", "color": [r,g,b,a], "textures": {"_MainTex": "res:path"}}
// (every key optional; colours 0..1; textures through Resources.Load).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly List<string> s_IdNames = new List<string>();
        static readonly HashSet<string> s_Keywords = new HashSet<string>();
        internal static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

        Shader() { }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;
        // Every shader runs here except Unity's error shader (a shader that failed to load).
        public bool isSupported { get { return m_Name != "Hidden/InternalErrorShader"; } }
        /// <summary>
        /// Every shader reports queue 2000 here, so a material with no renderQueue of its own also
        /// gets 2000. In Unity the value comes from the shader's Queue tag, for example 3000 for
        /// transparent shaders.
        /// </summary>
        public int renderQueue { get { return 2000; } }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s.m_Destroyed)
            {
                s = new Shader();
                s.m_Name = name;
                s_Shaders[name] = s;
            }
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id))
            {
                id = s_IdNames.Count + 1;
                s_Ids[name] = id;
                s_IdNames.Add(name);
            }
            return id;
        }

        internal static string IDToName(int id) { return id > 0 && id <= s_IdNames.Count ? s_IdNames[id - 1] : ""; }

        public static void EnableKeyword(string keyword) { s_Keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_Keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_Keywords.Contains(keyword); }

        public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalColor(int nameID, Color value) { s_Globals[nameID] = value; }
        public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalFloat(int nameID, float value) { s_Globals[nameID] = value; }
        public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
        public static void SetGlobalVector(int nameID, Vector4 value) { s_Globals[nameID] = value; }
        public static void SetGlobalTexture(string name, Texture value) { s_Globals[PropertyToID(name)] = value; }

        // Engine state cleared by EngineLoop.Reset (ids stay: code caches them in statics).
        internal static void Reset()
        {
            s_Keywords.Clear();
            s_Globals.Clear();
            globalMaximumLOD = int.MaxValue;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        List<string> m_Keywords = new List<string>();
        int m_RenderQueue = -1;
        internal Object m_Owner;      // the Renderer whose own copy this is

        public Material(Shader shader)
        {
            m_Shader = shader;
            if (shader != null) m_Name = shader.name;
        }

        public Material(Material source)
        {
            m_Name = source.m_Name;
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
        }

        internal override Object CloneAsset() { return new Material(this); }

        // The ".mat" placeholder asset.
        internal static Material FromJson(string name, string json)
        {
            JsonData d = JsonMapper.ToObject(json);
            IDictionary keys = d;
            Material m = new Material(Shader.Find(keys.Contains("shader") ? (string)d["shader"] : "Standard"));
            m.m_Name = name;
            if (keys.Contains("color"))
            {
                JsonData c = d["color"];
                float[] v = { 1f, 1f, 1f, 1f };
                for (int i = 0; i < c.Count && i < 4; i++) v[i] = float.Parse(c[i].ToString(), CultureInfo.InvariantCulture);
                m.color = new Color(v[0], v[1], v[2], v[3]);
            }
            if (keys.Contains("textures"))
            {
                JsonData t = d["textures"];
                foreach (string prop in ((IDictionary)t).Keys)
                {
                    string path = (string)t[prop];
                    if (path.StartsWith("res:")) path = path.Substring(4);
                    Texture tex = Resources.Load(path, typeof(Texture)) as Texture;
                    if (tex == null) Debug.LogWarning("Material " + name + ": texture " + path + " not found");
                    m.SetTexture(prop, tex);
                }
            }
            return m;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (m_Shader != null ? m_Shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

        public string[] shaderKeywords
        {
            get { return m_Keywords.ToArray(); }
            set { m_Keywords = new List<string>(value ?? new string[0]); }
        }

        public void EnableKeyword(string keyword)
        {
            if (!m_Keywords.Contains(keyword)) m_Keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }

        // A material "has" a property once it was given a value (the shader's list is unknown).
        public bool HasProperty(string name) { return m_Props.ContainsKey(name) || name == "_Color" || name == "_MainTex"; }
        public bool HasProperty(int nameID) { return HasProperty(Shader.IDToName(nameID)); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Props = new Dictionary<string, object>(mat.m_Props);
            m_Keywords = new List<string>(mat.m_Keywords);
        }

        T Get<T>(string name, T fallback)
        {
            object v;
            if (m_Props.TryGetValue(name, out v) && v is T) return (T)v;
            if (Shader.s_Globals.TryGetValue(Shader.PropertyToID(name), out v) && v is T) return (T)v;
            return fallback;
        }

        public void SetColor(string name, Color value) { m_Props[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.IDToName(nameID), value); }
        public Color GetColor(string name) { return Get(name, name == "_Color" ? Color.white : Color.clear); }
        public Color GetColor(int nameID) { return GetColor(Shader.IDToName(nameID)); }

        public void SetFloat(string name, float value) { m_Props[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.IDToName(nameID), value); }
        public float GetFloat(string name) { return Get(name, 0f); }
        public float GetFloat(int nameID) { return GetFloat(Shader.IDToName(nameID)); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return (int)GetFloat(nameID); }

        public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.IDToName(nameID), value); }
        public Vector4 GetVector(string name) { return Get(name, Vector4.zero); }
        public Vector4 GetVector(int nameID) { return GetVector(Shader.IDToName(nameID)); }

        public void SetMatrix(string name, Matrix4x4 value) { m_Props[name] = value; }
        public void SetMatrix(int nameID, Matrix4x4 value) { SetMatrix(Shader.IDToName(nameID), value); }

        public void SetTexture(string name, Texture value) { m_Props[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.IDToName(nameID), value); }
        public Texture GetTexture(string name) { return Get<Texture>(name, null); }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.IDToName(nameID)); }

        public void SetTextureOffset(string name, Vector2 value) { m_Props[name + "_ST.offset"] = value; }
        public void SetTextureOffset(int nameID, Vector2 value) { SetTextureOffset(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", Vector2.zero); }

        public void SetTextureScale(string name, Vector2 value) { m_Props[name + "_ST.scale"] = value; }
        public void SetTextureScale(int nameID, Vector2 value) { SetTextureScale(Shader.IDToName(nameID), value); }
        public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", Vector2.one); }
    }
}
