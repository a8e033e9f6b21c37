/*
 * Shows the level-complete screen for the Player.LevelWinInfo passed to OnLoad and plays an entry
 * sound when the entry animation starts. Once entry ends, it may pop up a questionnaire or a rate
 * dialog. The screen is disabled in OnInit and re-enabled 0.3 seconds after entry ends, so its
 * buttons only respond after that. That includes Android back, which leads to HomeScreen like the
 * continue button.
 */
using RalbeVex;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using System.Collections;

using UnityEngine;

public class FinishGameScreen : AY_ScreenView {

    Player.LevelWinInfo winInfo;

    [SerializeField] string m_EnterBeginAudio = "FinishGame";

    string btnClickAudio = "OnButtonClick";

    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
        SetDisable();
    }

    public override void OnLoad(object args) {
        base.OnLoad(args);
        // `as` leaves winInfo null for any other argument type.
        winInfo = args as Player.LevelWinInfo;
    }

    //进入屏幕的动画开始时回调用
    public override void OnEnterBegin() {
        base.OnEnterBegin();
        if (!string.IsNullOrEmpty(m_EnterBeginAudio)) {
            AY_AudioMgr.PlayLongSound(m_EnterBeginAudio);
        }
    }
    public override void OnEnterEnd() {
        base.OnEnterEnd();
        ShowRate();
    }

    protected override void InitButton() {
        BtnActions.Add("btn_AfterFinish", BtnAfterFinish);

        BtnActions.Add("btn_Rate", BtnRate);

        BtnActions.Add("btn_ShareF", BtnShareF);
        BtnActions.Add("btn_ShareT", BtnShareT);

        BtnActions.Add("btn_AndroidBack", BtnAfterFinish);

        base.InitButton();
    }

    void ShowRate() {
        // The questionnaire takes priority over the rate dialog, and neither appears unless
        // winInfo.IsNewLevel is true.
        if (RateHelper.RequireShowQuestionnaire(GameApp.levelMgr.packCount) && winInfo.IsNewLevel) {
            PopupQuDialog();
        } else if (RateHelper.RequireShowRate(GameApp.levelMgr.packCount) && winInfo.IsNewLevel) {
            PopupRateDialog();
        }
       
        StartCoroutine(SetAndroidBackEnable());
    }

    void PopupQuDialog() {
        viewManager.SetDisable(0.3f);

        // The popup opens one frame after SetDisable(0.3f), and SetDisable(1f) follows it.
        GameUtils.WaitForFramesDo(1, () => {
            viewManager.PopupDialogByDef("QuestionnaireDialog");
            viewManager.SetDisable(1f);
        });
    }

    void PopupRateDialog() {

        viewManager.SetDisable(0.3f);

        GameUtils.WaitForFramesDo(1, () => {
            viewManager.PopupDialogByDef("RateDialog");
            viewManager.SetDisable(1f);
        });
    }

    IEnumerator SetAndroidBackEnable() {
        yield return new WaitForSeconds(0.3f);
        SetEnable();
    }

    void BtnShareT() {
        // Share result and reward flags are ignored.
        ShareHelper.Share(ShareHelper.Platform.Twitter, false, (success, hasReward) => { });
    }

    void BtnShareF() {
        ShareHelper.Share(ShareHelper.Platform.Facebook, false, (success, hasReward) => { });
    }

    void BtnAfterFinish() {
        AY_AudioMgr.PlaySound(btnClickAudio);
        viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, SCREEN_BACK), null);
    }

    void BtnRate() {
        // The current dialog is closed before the app rating dialog opens.
        viewManager.CloseCurrDialog();
        viewManager.PopupDialogByDef("RateAppDialog");
    }

}
