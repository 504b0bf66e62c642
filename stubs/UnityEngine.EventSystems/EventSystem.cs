// Stand-in for UnityEngine.EventSystems.EventSystem: the current one, and a UI raycast against graphics'
// screen rectangles (screen-space overlay: world position is screen position).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this) current = null;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var corners = new Vector3[4];
            var p = eventData.position;
            foreach (var graphic in FindObjectsOfType<Graphic>())
            {
                if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || graphic.rectTransform == null) continue;
                graphic.rectTransform.GetWorldCorners(corners);
                if (p.x >= corners[0].x && p.x <= corners[2].x && p.y >= corners[0].y && p.y <= corners[2].y)
                {
                    // Hits are ordered only by discovery order, with the last one found first;
                    // Unity instead sorts raycast results by sorting layer, order and depth.
                    raycastResults.Insert(0, new RaycastResult { gameObject = graphic.gameObject });
                }
            }
        }
    }
}
