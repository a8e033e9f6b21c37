/*
 * Full-screen notice dialog whose only bound button, btn_AndroidBack, closes it through
 * NormalClose.
 */
using SYVORIX.UIFrame;
using UnityEngine;

/// <summary>
/// 尺寸提示框。
/// </summary>
public class SizeMentionDialog : AY_DialogView {
    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    /// <summary>
    /// Buttons are bound by name before the base class sets them up.
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add ("btn_AndroidBack", NormalClose);
        base.InitButton();
    }
}
