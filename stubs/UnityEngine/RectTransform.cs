// Stand-in for UnityEngine.RectTransform: anchors, pivot, sizeDelta and anchoredPosition kept as values; rect and corners computed from them and the parent's rect (no layout solving).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = Vector2.zero, m_SizeDelta = new Vector2(100f, 100f), m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 d = value - offsetMin;
                m_SizeDelta -= d;
                m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 d = value - offsetMax;
                m_SizeDelta += d;
                m_AnchoredPosition += Vector2.Scale(d, m_Pivot);
            }
        }

        // The parent's rect in its local space; a root Canvas spans the screen.
        Rect ParentRect => m_Parent is RectTransform p ? p.rect : Rect.zero;

        public Rect rect
        {
            get
            {
                // Every root object with a Canvas gets the screen size here, whatever its render
                // mode or scaler. In Unity, a World Space canvas keeps its own size.
                if (!(m_Parent is RectTransform) && m_GameObject != null && m_GameObject.GetComponent<Canvas>() != null)
                    return new Rect(-m_Pivot.x * Screen.width, -m_Pivot.y * Screen.height, Screen.width, Screen.height);
                Vector2 size = m_SizeDelta + Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin);
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        // The pivot's place in the parent: the anchor reference point plus anchoredPosition.
        Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                return pr.min + Vector2.Scale(pr.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
            }
        }

        public override Vector3 localPosition
        {
            get { Vector2 p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_LocalPosition.z); }
            set { m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference; m_LocalPosition.z = value.z; }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            // A null array, or one with fewer than four elements, throws here. Unity logs an error
            // instead and returns without filling the array.
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }
    }
}
