// Stand-in for UnityEngine.CanvasGroup: keeps alpha and the interaction flags; a change of a flag sends OnCanvasGroupChanged to the object and its children.

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        bool m_Interactable = true;
        bool m_BlocksRaycasts = true;
        bool m_IgnoreParentGroups;

        public float alpha { get; set; } = 1f;
        public bool interactable { get => m_Interactable; set => Set(ref m_Interactable, value); }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => Set(ref m_BlocksRaycasts, value); }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => Set(ref m_IgnoreParentGroups, value); }

        void Set(ref bool field, bool value)
        {
            if (field == value) return;
            field = value;
            Notify(transform);
        }

        static void Notify(Transform t)
        {
            t.gameObject.SendMessage("OnCanvasGroupChanged", SendMessageOptions.DontRequireReceiver);
            for (int i = 0; i < t.childCount; i++) Notify(t.GetChild(i));
        }
    }
}
