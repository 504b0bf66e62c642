// Stand-in for UnityEngine.UI.ScrollRect: dragging moves the content within the viewport's bounds and
// raises onValueChanged; the normalized position is read from and written to the content's position.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        private RectTransform View => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // How far the content can move on each axis: its size beyond the view's.
        private Vector2 Range
        {
            get
            {
                if (m_Content == null || View == null) return Vector2.zero;
                var size = m_Content.rect.size - View.rect.size;
                return new Vector2(Mathf.Max(0f, size.x), Mathf.Max(0f, size.y));
            }
        }

        private Vector2 NormalizedPosition
        {
            get
            {
                var range = Range;
                var position = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
                return new Vector2(range.x > 0f ? -position.x / range.x : 0f, range.y > 0f ? 1f - position.y / range.y : 1f);
            }
        }

        public float verticalNormalizedPosition
        {
            get => NormalizedPosition.y;
            set
            {
                if (m_Content == null) return;
                var position = m_Content.anchoredPosition;
                position.y = (1f - value) * Range.y;
                MoveContent(position);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null) return;
            var range = Range;
            var position = m_Content.anchoredPosition + eventData.delta;
            // Clamped strictly here, unlike Unity, whose default Elastic movement lets content
            // pass its bounds and springs back.
            position.x = Mathf.Clamp(position.x, -range.x, 0f);
            position.y = Mathf.Clamp(position.y, 0f, range.y);
            MoveContent(position);
        }

        /// <summary>
        /// Empty here; Unity's ends the drag and lets inertia carry the content on.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
        }

        private void MoveContent(Vector2 position)
        {
            if (m_Content.anchoredPosition == position) return;
            m_Content.anchoredPosition = position;
            // Raised at once here; Unity raises onValueChanged from LateUpdate.
            m_OnValueChanged.Invoke(NormalizedPosition);
        }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }
    }
}
