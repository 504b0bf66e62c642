// Stand-in for UnityEngine.UI.Graphic: a UI element's colour and material; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        /// <summary>
        /// Read-only here, unlike Unity, where raycastTarget can be set.
        /// </summary>
        public bool raycastTarget => m_RaycastTarget;
        public RectTransform rectTransform => transform as RectTransform;
    }
}
