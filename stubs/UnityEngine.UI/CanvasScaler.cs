// Stand-in for UnityEngine.UI.CanvasScaler: the reference resolution UI is laid out for.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800, 600);

        public Vector2 referenceResolution => m_ReferenceResolution;
    }
}
