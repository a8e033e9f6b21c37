/*
 * Modal backdrop that dims everything under the dialog with a solid colour. It fades in on Init,
 * and Close fades it out and then destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX.UIFrame
{
    public class SolidColorOverlay : ModalOverlay
    {
        private static readonly Color overlayColor = new Color(0f, 0f, 0f, 0.6f);
        private const float fadeTime = 0.3f;

        public override void Init(AY_ViewManager viewManager, Hashtable args)
        {
            base.Init(viewManager, args);
            Image image = gameObject.AddComponent<Image>();
            image.color = overlayColor;
            image.raycastTarget = true;
            AY_Tween.UGUIFadeFrom(gameObject, AY_Tween.Hash("alpha", 0f, "time", fadeTime));
        }

        public override void Close()
        {
            AY_Tween.UGUIFadeTo(gameObject, AY_Tween.Hash("alpha", 0f, "time", fadeTime, "oncomplete", "CloseNow"));
        }
    }
}
