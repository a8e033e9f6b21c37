/*
 * Dialog shown when a purchase fails. It keeps the product id passed as its load argument and
 * offers a retry. The retry closes the dialog, locks the main view behind the loading HUD and asks
 * HintMgr to retry that id one frame later.
 */
using UnityEngine;
using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// 描述“购买错误”的弹窗。
/// </summary>
public class ShopFailedDialog : AY_DialogView {
    string buyFailedId = string.Empty;

    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    /// <summary>
    /// 加载视图事件。
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnLoad(object args) {
        base.OnLoad(args);
        // Non-string args leave the id null.
        buyFailedId = args as string;
    }

    /// <summary>
    /// 初始化按钮。
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add("btn_StoreTryAgain", BtnStoreTryAgain);
        base.InitButton();
    }

    /// <summary>
    /// 点击“再次尝试”按钮。
    /// </summary>
    void BtnStoreTryAgain() {
        WaitForSecondsDo(0.05F, ()=>{
            viewManager.CloseCurrDialog();
            AY_ViewManager.main.SetDisable();
            AY_ViewManager.SetLoadingHud(true);
            GameUtils.WaitForFramesDo(1, ()=>{
                HintMgr.TryBuyAgain(buyFailedId);
            });
        });
    }
}
