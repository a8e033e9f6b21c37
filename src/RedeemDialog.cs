/*
 * Dialog for entering and submitting a redeem code. While loaded, it filters the input field to
 * uppercase letters and digits and turns the placeholder back on when editing ends empty. The
 * redeem button sends the code through AY_Redeem, with the UI locked until the callback returns.
 */
using System;

using RalbeVex.Public;

using UnityEngine;
using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// Redeem弹窗。
/// </summary>
public class RedeemDialog : AY_DialogView {
    /// <summary>
    /// 兑换码的输入栏。
    /// </summary>
    public InputField CodeInputField;

    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    /// <summary>
    /// 加载视图事件。
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnLoad(object args) {
        base.OnLoad(args);
        // Listeners are added on load and removed on unload in pairs, so repeated loads do not
        // stack handlers.
        CodeInputField.onValueChanged.AddListener(OnInputChanged);
        CodeInputField.onEndEdit.AddListener(OnInputEndEdit);
    }

    /// <summary>
    /// 卸载视图事件。
    /// </summary>
    public override void OnUnload() {
        base.OnUnload();
        CodeInputField.onValueChanged.RemoveListener(OnInputChanged);
        CodeInputField.onEndEdit.RemoveListener(OnInputEndEdit);
    }

    /// <summary>
    /// 对话框展示正常关闭事件。
    /// </summary>
    protected override void NormalClose() {
        // The _closing guard turns repeated close requests into no-ops. The close itself happens
        // at once, with no effect.
        if (_closing) return;
        _closing = true;
        onBeginClose.Invoke(closeDetail);
        viewManager.CloseDialog(viewName, AY_EffectType.None);
    }

    /// <summary>
    /// 输入框结束编辑行为。
    /// </summary>
    /// <param name="s">输入框内容</param>
    void OnInputEndEdit(string s) {
        // The placeholder is re-enabled only when the field ends empty.
        if (CodeInputField.placeholder != null && string.IsNullOrEmpty(s))
            CodeInputField.placeholder.enabled = true;
    }

    /// <summary>
    /// 输入框内容变更事件。
    /// </summary>
    /// <param name="input">输入框内容</param>
    void OnInputChanged(string input) {
        // After uppercasing, only A–Z and 0–9 are kept, so "ab-1 c" becomes "AB1C".
        if (string.IsNullOrEmpty(input)) return;
        string upper = input.ToUpper(), correct = string.Empty;
        for (int i = 0; i < upper.Length; i++) {
            if (upper[i] >= 'A' && upper[i] <= 'Z' || upper[i] >= '0' && upper[i] <= '9') {
                correct += upper[i];
            }
        }
        // Returning when nothing changed ends the cycle if assigning text raises onValueChanged
        // again, since the second call already sees filtered input.
        if (correct == input) return;
        CodeInputField.text = correct;
    }

    /// <summary>
    /// 初始化按钮。
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add ("btn_ExcuteRedeem", BtnExcuteRedeem);
        base.InitButton();
    }

    /// <summary>
    /// 执行兑换事件。
    /// </summary>
    void BtnExcuteRedeem() {
        string redeemCode = CodeInputField.text;
        // Empty input sends nothing.
        if (redeemCode == string.Empty) return;

        // Input is locked and the loading HUD shown before the request. The callback re-enables
        // the dialog and the main view manager and hides the HUD, whatever ret holds.
        SetDisable();
        AY_ViewManager.SetLoadingHud(true, 0F);

        AY_Redeem.FetchRedeem(redeemCode, (int ret) => {
            SetEnable();
            AY_ViewManager.main.SetEnable();
            AY_ViewManager.SetLoadingHud(false);
        });
    }
}
