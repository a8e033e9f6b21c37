/*
 * Static helpers that load UI sprites and a grid item prefab from the SYVORIX folder under
 * Resources; each returns null when nothing exists at that path.
 */
using UnityEngine;

namespace SYVORIX
{
    public class AY_UIAssets
    {
        public enum SpriteEffect
        {
            None,
            Shadow,
            InnerShadow,
        }

        public AY_UIAssets() { }

        public static Sprite GetRoundRect(int radius,  SpriteEffect effect = SpriteEffect.None) {
            // A non-None effect appends its lower-cased name, so radius 8 with InnerShadow loads
            // rect_r8_innershadow.
            if (effect == SpriteEffect.None) {
                return Resources.Load<Sprite>("SYVORIX/rect_r" + radius);
            } else {
                return Resources.Load<Sprite>("SYVORIX/rect_r" + radius + "_" + effect.ToString().ToLower());
            }
        } 

        public static Sprite GetItemIcon()
        {
            return Resources.Load<Sprite>("SYVORIX/item_icon");
        }

        public static GameObject GetGridViewItem()
        {
            return Resources.Load<GameObject>("SYVORIX/Prefabs/AY_GridItem");
        }

        public static Sprite GetMask()
        {
            return Resources.Load<Sprite>("SYVORIX/mask");
        }
    }
}
