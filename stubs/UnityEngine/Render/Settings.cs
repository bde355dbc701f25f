// Stand-in for UnityEngine.RenderSettings, QualitySettings, LayerMask and Font: render state
// holders (nothing is drawn). Layers: Unity's built-in ones plus the names the game uses.
using System;

namespace UnityEngine
{
    public enum FogMode
    {
        Linear = 1,
        Exponential = 2,
        ExponentialSquared = 3
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    public sealed class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; }
        public static FogMode fogMode { get; set; }
        public static float fogDensity { get; set; }
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; }
        public static Color ambientLight { get; set; }

        internal static void Reset()
        {
            fog = false;
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogMode = FogMode.ExponentialSquared;
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        static RenderSettings() { Reset(); }
    }

    public sealed class QualitySettings
    {
        static readonly string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        static int s_Level;

        public static string[] names { get { return (string[])s_Names.Clone(); } }
        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        /// <summary>
        /// Only the index is kept, clamped to the six names, and applyExpensiveChanges is ignored;
        /// pixelLightCount, shadows and the other settings keep their values, whereas Unity applies
        /// the chosen level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            s_Level = Mathf.Clamp(index, 0, s_Names.Length - 1);
        }

        public static int pixelLightCount { get; set; }
        public static ShadowQuality shadows { get; set; }
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }

        internal static void Reset()
        {
            s_Level = 3;
            pixelLightCount = 2;
            shadows = ShadowQuality.All;
            vSyncCount = 1;
            antiAliasing = 0;
        }

        static QualitySettings() { Reset(); }
    }

    public struct LayerMask
    {
        // Unity's built-in layers, then the layers the game names (NPC = 12 as DynamicNPC sets it).
        static readonly string[] s_Names = new string[32];

        static LayerMask()
        {
            s_Names[0] = "Default";
            s_Names[1] = "TransparentFX";
            s_Names[2] = "Ignore Raycast";
            s_Names[4] = "Water";
            s_Names[5] = "UI";
            s_Names[8] = "NewUI";
            s_Names[9] = "CityTerrainPick";
            s_Names[10] = "Invisible";
            s_Names[12] = "NPC";
        }

        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.m_Mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName) { return Array.IndexOf(s_Names, layerName); }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : ""; }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { m_Name = name; }

        public Material material { get; set; }
        /// <summary>
        /// Always true in this stub; Unity reports whether the font asset is dynamic.
        /// </summary>
        public bool dynamic { get { return true; } }
    }
}
