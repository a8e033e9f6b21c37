/*
 * Swipe dialog that only stretches itself to fill its parent on every load.
 */
using SYVORIX.UIFrame;

/// <summary>
/// “滑动”弹窗。
/// </summary>
public class SwipeDialog : AY_DialogView {
    public override void OnLoad(object args) {
        base.OnLoad(args);
        AY_ViewUtil.TransformFullParent(rectTransform);
    }
}
