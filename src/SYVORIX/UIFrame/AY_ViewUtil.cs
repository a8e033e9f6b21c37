/*
 * RectTransform helpers for placing views in their parent layer.
 */
using UnityEngine;

namespace SYVORIX.UIFrame
{
    public static class AY_ViewUtil
    {
        /// <summary>
        /// Stretches the rect over its whole parent: anchors 0..1, no offsets, scale 1.
        /// </summary>
        public static void TransformFullParent(RectTransform rectTransform)
        {
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.sizeDelta = Vector2.zero;
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Anchors the rect at the centre of its parent, keeping its size, at scale 1.
        /// </summary>
        public static void TransformCenterParent(RectTransform rectTransform)
        {
            Rect rect = rectTransform.rect;
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.pivot = new Vector2(0.5f, 0.5f);
            rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
            rectTransform.anchoredPosition3D = Vector3.zero;
            rectTransform.localScale = Vector3.one;
        }

        /// <summary>
        /// Moves the bottom edge of the rect up by offset from its bottom anchor (0 puts it back).
        /// </summary>
        public static void TransformSetBottomOffset(RectTransform rectTransform, float offset)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, offset);
        }
    }
}
