// Stand-in for UnityEngine.UI layout components and interfaces (ICanvasRaycastFilter is with Camera.cs): they keep their settings; no layout is computed, so a rebuild request does nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    public class LayoutRebuilder
    {
        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }

    /// <summary>
    /// Unlike Unity's LayoutGroup, this one does not implement ILayoutElement, so a group gives no
    /// min, preferred or flexible size to a parent layout and a cast to ILayoutElement fails.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        int m_ConstraintCount = 2;

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; }
        public Axis startAxis { get; set; }
        public Constraint constraint { get; set; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour, ILayoutElement, ILayoutIgnorer
    {
        public virtual bool ignoreLayout { get; set; }
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth { get; set; } = -1f;
        public virtual float minHeight { get; set; } = -1f;
        public virtual float preferredWidth { get; set; } = -1f;
        public virtual float preferredHeight { get; set; } = -1f;
        public virtual float flexibleWidth { get; set; } = -1f;
        public virtual float flexibleHeight { get; set; } = -1f;
        public virtual int layoutPriority { get; set; } = 1;
    }

    // Clips its children to its rect when drawn; nothing is drawn here.
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour { }

    // Scales a canvas to the screen when drawn; nothing is drawn here.
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour { }
}
