// Stand-in for TMPro.TMP_Text: the base of TextMesh Pro texts; keeps its text.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public virtual string text { get => m_text; set => m_text = value; }
    }
}
