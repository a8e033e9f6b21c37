/*
 * Lifts a target rect's bottom edge by a share of this rect's height each time this rect resizes,
 * in the editor too.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public class BoxFitter : MonoBehaviour
{
    [SerializeField] private RectTransform m_TargetTransform = null;
    [SerializeField] private float m_BottomRatio = 0.1f;

    private void SetBottom()
    {
        if (m_TargetTransform == null)
        {
            return;
        }

        var size = (transform as RectTransform).rect.size;
        // Height 800 with ratio 0.1 gives a bottom offset of 80, and the left offset is reset to
        // 0.
        m_TargetTransform.offsetMin = new Vector2(0.0f, size.y * m_BottomRatio);
    }

    private void OnRectTransformDimensionsChange()
    {
        SetBottom();
    }
}
