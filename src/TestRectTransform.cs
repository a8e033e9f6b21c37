/*
 * Shows this object's RectTransform layout values as labels, redrawn on every GUI pass while
 * ifShow is set.
 */
using UnityEngine;

public class TestRectTransform : MonoBehaviour
{
    public bool ifShow = false;

    /// <summary>
    /// The component is looked up again on every access, so each label costs one GetComponent call.
    /// With no RectTransform on the object, reading its members fails.
    /// </summary>
    private RectTransform mRect { get { return GetComponent<RectTransform>(); } }
    private Transform mTran { get { return transform; } }

    private void OnGUI()
    {
        if (ifShow)
        {
            GUILayout.Label("anchoredPosition " + mRect.anchoredPosition.ToString());
            GUILayout.Label("anchoredPosition3D " + mRect.anchoredPosition3D.ToString());
            GUILayout.Label("anchorMax " + mRect.anchorMax.ToString());
            GUILayout.Label("anchorMin " + mRect.anchorMin.ToString());
            GUILayout.Label("localPosition " + mRect.localPosition.ToString());
            GUILayout.Label("position " + mRect.position.ToString());
            GUILayout.Label("offsetMax " + mRect.offsetMax.ToString());
            GUILayout.Label("offsetMin " + mRect.offsetMin.ToString());
            GUILayout.Label("sizeDelta " + mRect.sizeDelta.ToString());
        }
    }
}
