// Stand-in for UnityEngine.UI.Selectable: interactable and its target graphic.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        /// <summary>
        /// Read-only here; Unity's targetGraphic can be set.
        /// </summary>
        public Graphic targetGraphic => m_TargetGraphic;
    }
}
