// Stand-in for TextMesh Pro: TMP_Text (a UI graphic holding its text), TextMeshProUGUI (on a canvas) and TextMeshPro
// (in 3D); nothing is drawn. The text's bounds take each character as half the font size wide and each line as one
// font size high (rich-text tags take no room).
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Center }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36;
        [SerializeField] TextAlignmentOptions m_textAlignment;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
        public Bounds bounds
        {
            get
            {
                var lines = Regex.Replace(m_text, "<[^>]*>", "").Split('\n');
                return new Bounds(Vector3.zero, new Vector3(lines.Max(l => l.Length) * m_fontSize / 2, m_text.Length == 0 ? 0 : lines.Length * m_fontSize, 0));
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
