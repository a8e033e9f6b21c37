/*
 * A view that calls AY_ViewUtil.TransformCenterParent on its rect transform after the base OnInit.
 */
using UnityEngine;
namespace SYVORIX.UIFrame
{
    public class AY_HudView : AY_UIView
    {
        public AY_HudView() : base()
        {

        }

        override public void OnInit()
        {
            base.OnInit();

            AY_ViewUtil.TransformCenterParent(this.rectTransform);
        }
    }
}
