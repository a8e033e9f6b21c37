/*
 * Modal backdrop that blurs what is under the dialog and, with args["zoomout"], zooms the screen
 * layer out a little while it is open. The blur is drawn by the camera's image effect, so the
 * overlay itself is a clear image that only keeps touches from the screen below.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    public class BlurZoomOutOverlay : ModalOverlay
    {
        private const float zoomScale = 0.9f;
        private const float zoomTime = 0.3f;

        private bool zoomOut;
        private GameObject screenLayer;

        public override void Init(AY_ViewManager viewManager, Hashtable args)
        {
            base.Init(viewManager, args);
            Image image = gameObject.AddComponent<Image>();
            image.color = Color.clear;
            image.raycastTarget = true;
            zoomOut = args != null && args.ContainsKey("zoomout") && (bool)args["zoomout"];
            if (zoomOut)
            {
                screenLayer = viewManager.GetLayer("screen");
                AY_Tween.ScaleTo(screenLayer, AY_Tween.Hash("x", zoomScale, "y", zoomScale, "time", zoomTime,
                    "easetype", AY_Tween.EaseType.easeOutSine));
            }
        }

        public override void Close()
        {
            if (zoomOut)
            {
                AY_Tween.ScaleTo(screenLayer, AY_Tween.Hash("x", 1f, "y", 1f, "time", zoomTime,
                    "easetype", AY_Tween.EaseType.easeInSine));
            }
            base.CloseNow();
        }

        public override void CloseNow()
        {
            if (zoomOut)
            {
                // Stop a zoom still running and put the screen back at full size.
                AY_Tween[] tweens = screenLayer.GetComponents<AY_Tween>();
                for (int i = 0; i < tweens.Length; i++)
                {
                    tweens[i].enabled = false;
                    Destroy(tweens[i]);
                }
                screenLayer.transform.localScale = Vector3.one;
            }
            base.CloseNow();
        }
    }
}
