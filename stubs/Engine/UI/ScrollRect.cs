// Stand-in for UnityEngine.UI.ScrollRect: normalized positions are plain values; changing one fires onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        public float decelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        /// <summary>
        /// Unlike Unity, content never moves, and onValueChanged fires in the setter rather than in
        /// LateUpdate.
        /// </summary>
        private Vector2 m_Position = new Vector2(0f, 1f);

        public Vector2 normalizedPosition
        {
            get { return m_Position; }
            set
            {
                if (m_Position == value)
                {
                    return;
                }
                m_Position = value;
                onValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set { normalizedPosition = new Vector2(value, m_Position.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set { normalizedPosition = new Vector2(m_Position.x, value); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        // Moves the position by the drag's delta over the content's size (when the content has one).
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData == null || content == null || !IsActive())
            {
                return;
            }
            // Unlike Unity, there are no elastic bounds and no inertia: the position shifts by
            // delta over content size, clamped to 0..1.
            Vector2 size = content.sizeDelta;
            Vector2 p = m_Position;
            if (horizontal && size.x > 0f)
            {
                p.x = Mathf.Clamp01(p.x - eventData.delta.x / size.x);
            }
            if (vertical && size.y > 0f)
            {
                p.y = Mathf.Clamp01(p.y - eventData.delta.y / size.y);
            }
            normalizedPosition = p;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }
    }
}
