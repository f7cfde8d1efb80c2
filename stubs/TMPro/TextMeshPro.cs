// Stand-in for TextMesh Pro (TMPro): text components that hold their string, size, colour and alignment; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }

    /// <summary>The common base of the UI and the 3D text: holds its string like UnityEngine.UI.Text (colour comes from Graphic).</summary>
    public class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = string.Empty;
        public float fontSize = 36f;
        public TextAlignmentOptions alignment = TextAlignmentOptions.TopLeft;

        public virtual string text { get { return m_text; } set { m_text = value ?? string.Empty; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world (a mesh).</summary>
    public class TextMeshPro : TMP_Text { }
}
