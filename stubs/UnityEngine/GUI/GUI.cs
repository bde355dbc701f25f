// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState) and Gizmos: the
// members the game calls; nothing is drawn, and a text area returns its text;
// as in Unity, GUI calls outside OnGUI throw.
using System;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
        public bool wordWrap { get; set; }
    }

    public class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawTexture(Rect position, Texture image) { Check(); }

        public static void Label(Rect position, string text, GUIStyle style) { Check(); }

        public static string TextArea(Rect position, string text)
        {
            Check();
            return text;
        }

        static void Check()
        {
            if (!EngineLoop.InOnGUI) throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
