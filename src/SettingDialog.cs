/*
 * Settings dialog that wires its named buttons to navigation, invite, rating, support, redeem,
 * logout and cheat actions. OnInit shows the version string and syncs the sound toggle with
 * AY_AudioMgr.soundMute. It shows the logout button only while the Facebook account is connected,
 * and FBHelper events keep that in step until OnUnload. A hidden cheat button appears once enough
 * presses of btn_Cheat land within a 15-second window. The static ifCheat flag keeps it visible
 * for later instances of the dialog.
 */
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

using RalbeVex.Public;

/// <summary>
/// 描述“设置”的弹窗。
/// </summary>
public class SettingDialog : AY_DialogView {
    /// <summary>
    /// 作弊次数达到此数展示作弊按钮。
    /// </summary>
    public int ShowCheatClickCount = 30;

    /// <summary>
    /// 作弊按钮。
    /// </summary>
    public GameObject CheatBtn;

    /// <summary>
    /// 登出按钮。
    /// </summary>
    public GameObject LogoutBtn;

    /// <summary>
    /// 声音控件。
    /// </summary>
    public AY_Toggle SoundToggle;

    /// <summary>
    /// 声音开关的文字。
    /// </summary>
    public Text SoundText;

    /// <summary>
    /// 版本号的显示文字。
    /// </summary>
    public Text VerText;

    /// <summary>
    /// 作弊次数计数。
    /// </summary>
    int cheatCount;

    /// <summary>
    /// 第一次点击作弊按钮的时间。
    /// </summary>
    float timer;

    /// <summary>
    /// 是否已开启作弊模式。
    /// </summary>
    static bool ifCheat = false;

    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
        // Applies the static cheat flag, so a cheat button unlocked earlier shows at once.
        SetCheatMode();

        // Version text is the localized SettingVer format filled with appcfg's ver_string, or an
        // empty string if that is absent.
        VerText.text = string.Format(AY_Localization.GetText("SettingVer"), AY_Data.GetString("appcfg", "ver_string", string.Empty));

        // The toggle is on when sound is on, which is the inverse of the mute flag.
        SoundToggle.isOn = !AY_AudioMgr.soundMute;
        UpdateSoundText();
        SoundToggle.onClick.AddListener(OnSoundToggleClick);
        SetLogoutByConnected();

        // These subscriptions are undone in OnUnload.
        FBHelper.onFBConnect.AddListener(OnFBConnect);
        FBHelper.onFBDisconnect.AddListener(OnFBDisconnect);
    }

    /// <summary>
    /// 卸载视图事件。
    /// </summary>
    public override void OnUnload() {
        FBHelper.onFBConnect.RemoveListener(OnFBConnect);
        FBHelper.onFBDisconnect.RemoveListener(OnFBDisconnect);
        base.OnUnload();
    }

    /// <summary>
    /// 初始化按钮。
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add("btn_OutSetting", BtnOutSetting);
        BtnActions.Add("btn_Cheat", BtnCheat);
        BtnActions.Add("btn_HTPSetting", BtnHowToPlay);
        BtnActions.Add("btn_Invite", BtnInvite);
        BtnActions.Add("btn_ToAppConfig", BtnToAppConfig);
        BtnActions.Add("btn_Support", BtnSupport);
        BtnActions.Add("btn_Redeem", BtnRedeem);
        BtnActions.Add("btn_Logout", BtnLogout);
        BtnActions.Add("btn_CheatDialog", BtnCheatDialog);
        base.InitButton();
    }

    /// <summary>
    /// 响应Facebook账号连接成功。
    /// </summary>
    void OnFBConnect() {
        if (LogoutBtn != null) {
            LogoutBtn.SetActive(true);
        }
    }

    /// <summary>
    /// 响应Facebook账号未连接成功。
    /// </summary>
    void OnFBDisconnect() {
        if (LogoutBtn != null) {
            LogoutBtn.SetActive(false);
        }
    }

    /// <summary>
    /// 点击出去。
    /// </summary>
    void BtnOutSetting() {
        // Leaving settings goes to HomeScreen with the effect parameters that GetEffectParam
        // returns for it.
        viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", null, 0));
    }

    /// <summary>
    /// 打开CheatDialog。
    /// </summary>
    void BtnCheat() {
        DealCheat();
    }

    /// <summary>
    /// 打开怎么样。
    /// </summary>
    void BtnHowToPlay() {
        AY_GTA.TrackeventTutorialView("howtoplay", "btn_HTPSetting");
        // An analytics event is logged before HowToPlayDialog opens.
        viewManager.PopupDialogByDef("HowToPlayDialog");
    }

    /// <summary>
    /// 邀请朋友们。
    /// </summary>
    static void BtnInvite() {
        FBHelper.ShowInviteDlg();
    }

    /// <summary>
    /// 打开应用商店。
    /// </summary>
    static void BtnToAppConfig() {
        RateHelper.HandleRateBtnClicked("btn_ToAppConfig");
    }

    /// <summary>
    /// 联系咱们。
    /// </summary>
    void BtnSupport() {
        AY_WebView.ShowSupport();
    }

    /// <summary>
    /// 打开兑换码弹窗。
    /// </summary>
    void BtnRedeem() {
        viewManager.PopupDialog("RedeemDialog", AY_EffectType.None);
    }

    /// <summary>
    /// 发信给客服专员。
    /// </summary>
    void BtnSendEmailConfig() {
        AY_RalbeVex.SendSupportMail();
    }

    /// <summary>
    /// 响应声音开启/关闭按钮触摸事件。
    /// </summary>
    /// <param name="name">名字</param>
    void OnSoundToggleClick(string name) {
        // The click sound plays only after unmuting, so muting makes no sound.
        AY_AudioMgr.soundMute = !SoundToggle.isOn;
        UpdateSoundText();
        if (!AY_AudioMgr.soundMute) {
            AY_AudioMgr.PlaySound("OnButtonClick");
        }
    }

    /// <summary>
    /// 更新声音开/关的文字。
    /// </summary>
    void UpdateSoundText() {
        if (SoundText != null) {
            if (AY_AudioMgr.soundMute) {
                SoundText.text = AY_Localization.GetText("SettingSoundOff", "SOUND OFF");
            }
            else {
                SoundText.text = AY_Localization.GetText("SettingSoundOn", "SOUND ON");
            }
        }
    }

    /// <summary>
    /// 打开并响应登出按钮触摸事件。
    /// </summary>
    void BtnLogout() {
        viewManager.PopupDialogByDef("LogoutDialog");
    }

    /// <summary>
    /// 检查Facebook账号是否已连接，并显示或隐藏“登出”按钮。
    /// </summary>
    void SetLogoutByConnected() {
        // Reuses the event handlers to set the logout button's starting visibility.
        if (FBHelper.FBConnector.CheckConnectedAndReach()) {
            OnFBConnect();
        }
        else {
            OnFBDisconnect();
        }
    }

    void BtnCheatDialog() {
        viewManager.PopupDialogByDef("CheatDialog");
    }

    void DealCheat () {
        // Once unlocked, further presses are ignored.
        if (ifCheat) return;
        // The first press starts the window at Time.time. Later presses count while at most 15
        // seconds have passed since then. A press after that only resets the count to 0, and the
        // next press opens a new window.
        if (cheatCount == 0) {
            cheatCount ++;
            timer = Time.time;
        } else {
            if (Time.time - timer <= 15 && Time.time - timer >= 0) {
                cheatCount ++;
            } else {
                cheatCount = 0;
            }
        }
        // With ShowCheatClickCount at 30, thirty presses within 15 seconds of the first one set
        // ifCheat and reveal the button.
        if (cheatCount >= ShowCheatClickCount) {
            ifCheat = true;
            SetCheatMode();
        }
    }

    /// <summary>
    /// Shows or hides CheatBtn to match ifCheat; CheatBtn must be assigned.
    /// </summary>
    void SetCheatMode () {
        if (ifCheat) {
            OpenCheatMode();
        } else {
            CloseCheatMode();
        }
    }
    
    void CloseCheatMode () {
        CheatBtn.SetActive(false);
    }

    void OpenCheatMode () {
        CheatBtn.SetActive(true);
    }
}
