// Stand-in for the Unity engine's immediate-mode GUI (GUI.Label from OnGUI, GUIStyle) and 3D text (TextMesh with its MeshRenderer): texts are kept, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>What the scripts' OnGUI calls draw in a frame; the engine starts each frame's GUI pass anew.</summary>
    public static class GUI
    {
        private static readonly List<string> labels = new List<string>();

        /// <summary>The label texts drawn by the last frame's OnGUI calls: the GUI part of the screen.</summary>
        public static IEnumerable<string> Labels { get { return labels.ToArray(); } }

        internal static void BeginFrame() { labels.Clear(); }

        public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
    }

    public class MeshRenderer : Renderer { }

    /// <summary>Text in the world, drawn by the MeshRenderer the engine adds with it.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Font font;
        public TextAnchor anchor = TextAnchor.UpperLeft;
        public int fontSize;
        public Color color = Color.white;
    }
}
