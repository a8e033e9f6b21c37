// Stand-in for UnityEngine.UI.DefaultControls: builds the standard scrollbar object tree (Scrollbar / Sliding Area / Handle).
namespace UnityEngine.UI
{
    public static class DefaultControls
    {
        /// <summary>
        /// Only two sprites are kept here, while Unity's struct also holds inputField, knob,
        /// checkmark, dropdown and mask.
        /// </summary>
        public struct Resources
        {
            public Sprite standard;
            public Sprite background;
        }

        static GameObject CreateUIObject(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            if (parent != null) go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject CreateScrollbar(Resources resources)
        {
            GameObject root = CreateUIObject("Scrollbar", null);
            GameObject area = CreateUIObject("Sliding Area", root);
            GameObject handle = CreateUIObject("Handle", area);

            Image background = root.AddComponent<Image>();
            background.sprite = resources.background;
            background.type = Image.Type.Sliced;

            Image handleImage = handle.AddComponent<Image>();
            handleImage.sprite = resources.standard;
            handleImage.type = Image.Type.Sliced;

            var areaRect = area.GetComponent<RectTransform>();
            areaRect.anchorMin = Vector2.zero;
            areaRect.anchorMax = Vector2.one;
            areaRect.sizeDelta = new Vector2(-20f, -20f);
            handle.GetComponent<RectTransform>().sizeDelta = new Vector2(20f, 20f);
            root.GetComponent<RectTransform>().sizeDelta = new Vector2(160f, 20f);

            Scrollbar scrollbar = root.AddComponent<Scrollbar>();
            scrollbar.handleRect = handle.GetComponent<RectTransform>();
            scrollbar.targetGraphic = handleImage;
            return root;
        }
    }
}
