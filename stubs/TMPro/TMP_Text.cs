// Stand-in for TextMesh Pro (TMPro): working replacement holding text as state; nothing renders.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }
    }

    /// <summary>A TextMesh Pro text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }
}
