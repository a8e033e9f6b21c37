/*
 * Lets the player type a redeem code and submit it. As the player types, the field is rewritten to
 * hold only uppercase letters and digits. The redeem button sends the text to
 * AY_Redeem.FetchRedeem, with this screen disabled and a loading HUD shown until the callback
 * restores both. Field listeners are added in OnLoad and removed in OnUnload, so they are attached
 * only while the screen is loaded.
 */
using UnityEngine;
using System;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine.UI;
using RalbeVex.Public;

public class RedeemScreen : AY_ScreenView
{
    public InputField CodeInputField;

    public override void OnInit ()
    {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        CodeInputField.onValueChanged.AddListener(OnInputChanged);
        CodeInputField.onEndEdit.AddListener(OnInputEndEdit);
    }

    public override void OnUnload()
    {
        base.OnUnload();
        CodeInputField.onValueChanged.RemoveListener(OnInputChanged);
        CodeInputField.onEndEdit.RemoveListener(OnInputEndEdit);
    }

    void OnInputEndEdit(string s)
    {
        // Shows the placeholder again once editing ends with an empty field.
        if(CodeInputField.placeholder != null && string.IsNullOrEmpty(s))
            CodeInputField.placeholder.enabled = true;
    }

    void OnInputChanged(string input)
    {
        if(string.IsNullOrEmpty(input))
            return;

        var upperStr = input.ToUpper();

        string newstr = string.Empty;

        for(int i = 0; i < upperStr.Length; i++)
        {
            if((upperStr[i] >= 'A' && upperStr[i] <= 'Z') || (upperStr[i] >= '0' && upperStr[i] <= '9'))
            {
                newstr += upperStr[i];
            }
        }

        // Assigning text fires onValueChanged again; the second pass sees already filtered text,
        // finds it equal and returns, so the rewrite stops after one round. Example: "ab-1"
        // becomes "AB1", then "AB1" passes unchanged.
        if(newstr == input)
            return;

        CodeInputField.text = newstr;
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_ExcuteRedeem", BtnExcuteRedeem);
        BtnActions.Add("btn_Back", BtnBack);
        BtnActions.Add("btn_AndroidBack", BtnBack);
        base.InitButton();
    }

    void BtnBack()
    {
        viewManager.GotoScreen("SettingScreen", GetEffectParam("SettingScreen", viewName, SCREEN_FORWARD));
    }

    void BtnExcuteRedeem()
    {
        string redeemCode = CodeInputField.text;
        if(redeemCode == string.Empty)
            return;

        SetDisable();
        AY_ViewManager.SetLoadingHud(true, 0f, false);

        AY_Redeem.FetchRedeem(redeemCode, 
            (ret)=>
            {
                SetEnable();
                AY_ViewManager.main.SetEnable();
                AY_ViewManager.SetLoadingHud(false, 8f, false);
            }
        );
    }
}
