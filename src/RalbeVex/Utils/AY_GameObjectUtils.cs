/*
 * Building UI objects in code: CreateUIObject makes a GameObject with a RectTransform under a
 * parent, and SetParentAndAlign puts an object under a parent with its local position and rotation
 * reset and its scale 1.
 */
using UnityEngine;

namespace RalbeVex.Utils
{
    public static class AY_GameObjectUtils
    {
        public static GameObject CreateUIObject(string name, GameObject parent)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            SetParentAndAlign(go, parent);
            return go;
        }

        public static void SetParentAndAlign(this GameObject child, GameObject parent)
        {
            if (parent == null)
                return;

            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = Vector3.zero;
            child.transform.localRotation = Quaternion.identity;
            child.transform.localScale = Vector3.one;
        }
    }
}
