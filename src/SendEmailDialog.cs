/*
 * Dialog whose one bound button closes the current dialog and then hands off to RateHelper's email
 * handling. It stretches to fill its parent before base initialisation.
 */
using UnityEngine;
using RalbeVex.Public;
using SYVORIX.UIFrame;

/// <summary>
/// 描述“发布发送邮件”的弹窗。
/// </summary>
public class SendEmailDialog : AY_DialogView {
    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    /// <summary>
    /// 初始化按钮。
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add("btn_SendEmailWin", BtnSendEmailWin);
        base.InitButton();
    }

    /// <summary>
    /// 写信。
    /// </summary>
    void BtnSendEmailWin() {
        viewManager.CloseCurrDialog();
        RateHelper.HandleEmailBtnClickedWithRate();
    }
}
