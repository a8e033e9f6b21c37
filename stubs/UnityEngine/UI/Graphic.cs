// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Text, Image) and the mesh types: they keep their values; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;

        public static readonly UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero, color = new Color32(255, 255, 255, 255), uv0 = Vector2.zero
        };
    }
}

namespace UnityEngine.UI
{
    // The vertices and triangles of a graphic's mesh as OnPopulateMesh fills them.
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }
        public void AddVert(UIVertex v) { m_Verts.Add(v); }
        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        protected static Texture2D s_WhiteTexture => Texture2D.whiteTexture;

        Color m_Color = Color.white;

        public virtual Color color
        {
            get => m_Color;
            set { if (m_Color != value) { m_Color = value; SetVerticesDirty(); } }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform => transform as RectTransform;

        public virtual Texture mainTexture => s_WhiteTexture;

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Empty here, so nothing is ever rebuilt, while Unity queues the graphic for a canvas
        /// rebuild of its vertices or material.
        /// </summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        public virtual void SetNativeSize() { }

        // The mesh of the graphic: by default its rect as one quad of its color.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = rectTransform.rect;
            foreach (Vector2 p in new[] { r.min, new Vector2(r.xMin, r.yMax), r.max, new Vector2(r.xMax, r.yMin) })
            {
                UIVertex v = UIVertex.simpleVert;
                v.position = p;
                v.color = color;
                vh.AddVert(v);
            }
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string m_Text = "";
        int m_FontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set { value ??= ""; if (m_Text != value) { m_Text = value; SetVerticesDirty(); } }
        }

        public int fontSize
        {
            get => m_FontSize;
            set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); } }
        }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        Sprite m_Sprite;
        Type m_Type = Type.Simple;

        public Sprite sprite
        {
            get => m_Sprite;
            set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } }
        }

        public Type type
        {
            get => m_Type;
            set { if (m_Type != value) { m_Type = value; SetVerticesDirty(); } }
        }

        public override Texture mainTexture => m_Sprite != null ? m_Sprite.texture : s_WhiteTexture;

        // Sizes the rect to the sprite's size: its pixels at 100 pixels per unit (the canvas's reference).
        public override void SetNativeSize()
        {
            if (m_Sprite == null) return;
            float scale = m_Sprite.pixelsPerUnit > 0f ? 100f / m_Sprite.pixelsPerUnit : 1f;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = m_Sprite.rect.size * scale;
        }
    }
}
