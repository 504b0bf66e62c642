// Stand-in for UnityEngine.UI.Image: keeps its sprite, type and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Type type { get => m_Type; set => m_Type = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        /// <summary>
        /// Empty here, unlike Unity's: Simple, Sliced, Tiled, Filled.
        /// </summary>
        public enum Type
        {
        }
    }
}
