// Stand-in for UnityEngine.UI ScrollRect and Scrollbar: dragging moves the content, inertia slows it, normalized positions are read off the content and view rects, scrollbars follow.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }
        public enum ScrollbarVisibility { Permanent, AutoHide, AutoHideAndExpandViewport }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        RectTransform m_Content, m_Viewport;
        Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        Vector2 m_Velocity, m_ContentStart, m_DragDelta, m_PrevPosition;
        bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public float decelerationRate { get; set; } = 0.135f;
        /// <summary>
        /// Only kept in this stub: no scroll-wheel event is handled, unlike Unity's ScrollRect,
        /// which scrolls by this amount.
        /// </summary>
        public float scrollSensitivity { get; set; } = 1f;
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        /// <summary>
        /// The spacing values are only kept, and AutoHideAndExpandViewport hides a bar as AutoHide
        /// does but never resizes the viewport, unlike Unity, which widens the view into the hidden
        /// bar's space.
        /// </summary>
        public ScrollbarVisibility horizontalScrollbarVisibility { get; set; }
        public ScrollbarVisibility verticalScrollbarVisibility { get; set; }
        public float horizontalScrollbarSpacing { get; set; }
        public float verticalScrollbarSpacing { get; set; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        // A scrollbar moved by its user sets the scroll position.
        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set { Hook(m_HorizontalScrollbar, value, SetHorizontalFromBar); m_HorizontalScrollbar = value; }
        }
        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set { Hook(m_VerticalScrollbar, value, SetVerticalFromBar); m_VerticalScrollbar = value; }
        }

        static void Hook(Scrollbar old, Scrollbar now, UnityAction<float> call)
        {
            if (old != null) old.onValueChanged.RemoveListener(call);
            if (now != null) now.onValueChanged.AddListener(call);
        }
        void SetHorizontalFromBar(float v) { SetNormalized(0, v); }
        void SetVerticalFromBar(float v) { SetNormalized(1, v); }

        RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(0, value.x); SetNormalized(1, value.y); }
        }
        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        // Along an axis, in world units: where view and content start, and their sizes.
        void Bounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var c = new Vector3[4];
            viewRect.GetWorldCorners(c);
            viewMin = c[0][axis];
            viewSize = c[2][axis] - c[0][axis];
            m_Content.GetWorldCorners(c);
            contentMin = c[0][axis];
            contentSize = c[2][axis] - c[0][axis];
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float hidden = contentSize - viewSize;
            if (hidden <= 0f) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }

        void SetNormalized(int axis, float value)
        {
            if (m_Content == null) return;
            Bounds(axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize);
            float worldShift = viewMin - value * (contentSize - viewSize) - contentMin;
            float localSize = m_Content.rect.size[axis];
            float scale = localSize != 0f && contentSize != 0f ? contentSize / localSize : 1f;
            Vector2 pos = m_Content.anchoredPosition;
            pos[axis] += worldShift / scale;
            m_Content.anchoredPosition = pos;
        }

        // Moves the content to pos on the scrolling axes; Clamped keeps it inside its bounds.
        void SetContentPosition(Vector2 pos)
        {
            Vector2 old = m_Content.anchoredPosition;
            if (!horizontal) pos.x = old.x;
            if (!vertical) pos.y = old.y;
            m_Content.anchoredPosition = pos;
            if (movementType == MovementType.Clamped) ClampContent();
        }

        void ClampContent()
        {
            for (int axis = 0; axis < 2; axis++)
            {
                float n = GetNormalized(axis);
                if (n < 0f || n > 1f) SetNormalized(axis, Mathf.Clamp01(n));
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_Dragging = true;
            m_Velocity = Vector2.zero;
            m_ContentStart = m_Content.anchoredPosition;
            m_DragDelta = Vector2.zero;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_DragDelta += eventData.delta;
            SetContentPosition(m_ContentStart + m_DragDelta);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        // Each frame: the drag gives the velocity; released content glides on, slowed by decelerationRate; a moved content raises onValueChanged.
        protected virtual void LateUpdate()
        {
            // Elastic content is not held back while dragged past its bounds, and once released it
            // jumps back inside within one frame, where Unity pulls against the drag and springs
            // back over time; released content always glides on, as this stub has no inertia
            // switch.
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 pos = m_Content.anchoredPosition;
            if (m_Dragging)
            {
                if (dt > 0f) m_Velocity = (pos - m_PrevPosition) / dt;
            }
            else if (m_Velocity != Vector2.zero)
            {
                m_Velocity *= Mathf.Pow(decelerationRate, dt);
                // Here the whole velocity stops once its length is under 1, while Unity zeroes
                // each axis on its own when that axis is under 1.
                if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
                SetContentPosition(pos + m_Velocity * dt);
            }
            // Elastic content pulled past its bounds is back inside them once released.
            if (!m_Dragging && movementType == MovementType.Elastic) ClampContent();
            pos = m_Content.anchoredPosition;
            if (pos != m_PrevPosition)
            {
                m_PrevPosition = pos;
                Vector2 n = normalizedPosition;
                UpdateBar(m_HorizontalScrollbar, horizontalScrollbarVisibility, 0, n.x);
                UpdateBar(m_VerticalScrollbar, verticalScrollbarVisibility, 1, n.y);
                m_OnValueChanged.Invoke(n);
            }
        }

        // A scrollbar shows the position and the visible share of the content; an auto-hiding one hides when all of it is visible.
        void UpdateBar(Scrollbar bar, ScrollbarVisibility visibility, int axis, float value)
        {
            if (bar == null) return;
            Bounds(axis, out _, out float viewSize, out _, out float contentSize);
            bool needed = contentSize > viewSize;
            if (visibility != ScrollbarVisibility.Permanent && bar.gameObject.activeSelf != needed) bar.gameObject.SetActive(needed);
            bar.size = contentSize > 0f ? Mathf.Clamp01(viewSize / contentSize) : 1f;
            bar.SetValueWithoutNotify(value);
        }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        float m_Value, m_Size = 0.2f;
        Direction m_Direction;
        [SerializeField] ScrollEvent m_OnValueChanged = new ScrollEvent();

        /// <summary>
        /// Only kept in this stub: no handle is placed or sized from value and size, and the bar
        /// takes no drag or click, unlike Unity's Scrollbar.
        /// </summary>
        public RectTransform handleRect { get; set; }
        public Direction direction { get => m_Direction; set => m_Direction = value; }
        public float size { get => m_Size; set => m_Size = Mathf.Clamp01(value); }
        public ScrollEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_Value == value) return;
                m_Value = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public void SetValueWithoutNotify(float input) { m_Value = Mathf.Clamp01(input); }

        // With includeRectLayouts, a change between horizontal and vertical also swaps the x and y of the bar's rects.
        public void SetDirection(Direction direction, bool includeRectLayouts)
        {
            // Unlike Unity, a change between a plain and a reversed direction on the same axis
            // leaves the rects as they are; only a change of axis flips them.
            bool wasVertical = m_Direction >= Direction.BottomToTop;
            m_Direction = direction;
            if (includeRectLayouts && wasVertical != (direction >= Direction.BottomToTop))
                FlipAxes((RectTransform)transform);
        }

        static void FlipAxes(RectTransform rt)
        {
            Vector2 Swap(Vector2 v) => new Vector2(v.y, v.x);
            Vector2 min = rt.anchorMin, max = rt.anchorMax, pivot = rt.pivot, size = rt.sizeDelta, pos = rt.anchoredPosition;
            rt.anchorMin = Swap(min);
            rt.anchorMax = Swap(max);
            rt.pivot = Swap(pivot);
            rt.sizeDelta = Swap(size);
            rt.anchoredPosition = Swap(pos);
            for (int i = 0; i < rt.childCount; i++)
                if (rt.GetChild(i) is RectTransform child) FlipAxes(child);
        }
    }
}
