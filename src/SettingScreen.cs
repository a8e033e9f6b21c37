/*
 * Runs the settings screen: it toggles sound, shows the version, and shows the redeem and logout
 * buttons according to config and Facebook state. Its buttons route to other screens, dialogs and
 * helpers. A hidden cheat button appears after a burst of taps on btn_Cheat; the unlock is kept in
 * a static flag, so it survives reloads of the screen for the rest of the process. Facebook
 * connect and disconnect listeners are added in OnInit and removed in OnUnload.
 */
using UnityEngine;
using System;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine.UI;
using RalbeVex.Public;

public class SettingScreen : AY_ScreenView
{
    /// <summary>
    /// Length in seconds of the tap window, measured from the first counted tap.
    /// </summary>
    const int CHEAT_LIMIT = 15;

    /// <summary>
    /// Static, so once set it stays true for every later instance; OnInit calls SetCheatMode to
    /// show the button again.
    /// </summary>
    static bool ifCheat = false;

    public GameObject CheatBtn;
    public GameObject LogoutBtn;
    public GameObject RedeemBtn;
    private int cheatCount = 0;
    private float timer = 0;

    public AY_Toggle SoundToggle;
    public Text SoundText;

    public Text VerText;
    /// <summary>
    /// Taps needed within the window to unlock cheat mode; 30 by default and overridable in the
    /// inspector.
    /// </summary>
    public int ShowCheatClickCount = 30;

    public override void OnInit ()
    {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);

        SetCheatMode();

        if(VerText != null)
        {
            VerText.text = String.Format(AY_Localization.GetText("SettingVer"), AY_Data.GetString("appcfg", "ver_string"));
        }

        //Sound
        SoundToggle.isOn = !AY_AudioMgr.soundMute;
        UpdateSoundText();
        SoundToggle.onClick.AddListener(OnSoundToggleClick);

        SetLogoutByConnected();
        UpdateRedeemBtnState();
        FBHelper.onFBConnect.AddListener(OnFBConnect);
        FBHelper.onFBDisconnect.AddListener(OnFBDisconnect);
    }

    public override void OnUnload()
    {
        FBHelper.onFBConnect.RemoveListener(OnFBConnect);
        FBHelper.onFBDisconnect.RemoveListener(OnFBDisconnect);
        base.OnUnload();
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_OutSetting", BtnOutSetting);
        BtnActions.Add("btn_Cheat", BtnCheat);
        BtnActions.Add("btn_HTPSetting", BtnHowToPlay);
        BtnActions.Add("btn_Invite", BtnInvite);
        BtnActions.Add("btn_ToAppConfig", BtnToAppConfig);
        BtnActions.Add("btn_Support", BtnSupport);
        BtnActions.Add("btn_Redeem", BtnRedeem);
        BtnActions.Add("btn_Logout", BtnLogout);
        BtnActions.Add("btn_CheatDialog", BtnCheatDialog);
        BtnActions.Add("btn_AndroidBack", BtnOutSetting);
        base.InitButton();
    }

    void UpdateRedeemBtnState()
    {
        // A nonzero support_code_btn value shows the redeem button and moves the version text from
        // y -860 down to -1060, 200 units lower.
        int redeemCfg = AY_Data.GetInt("appparams", "support_code_btn", 0);
        if(redeemCfg != 0)
        {
            RedeemBtn.SetActive(true);
            VerText.transform.localPosition = new Vector3(300, -1060, 0);
        }
        else
        {
            RedeemBtn.SetActive(false);
            VerText.transform.localPosition = new Vector3(300, -860, 0);
        }
    }

    void OnFBConnect()
    {
        if(LogoutBtn != null)
        {
            LogoutBtn.SetActive(true);
        }   
    }

    void OnFBDisconnect()
    {
        if(LogoutBtn != null)
        {
            LogoutBtn.SetActive(false);
        }
    }

    void SetLogoutByConnected()
    {
        // Sets the initial logout button state, which the Facebook events then keep in step.
        if(FBHelper.FBConnector.CheckConnectedAndReach())
        {
            OnFBConnect();
        }
        else
        {
            OnFBDisconnect();
        }
    }

    void UpdateSoundText()
    {
        if(SoundText != null)
        {
            if(AY_AudioMgr.soundMute)
            {
                SoundText.text = AY_Localization.GetText("SettingSoundOff", "SOUND OFF");
            }
            else
            {
                SoundText.text = AY_Localization.GetText("SettingSoundOn", "SOUND ON");
            }
        }
    }

    void OnSoundToggleClick(string name)
    {
        // The toggle shows sound on, so mute is its inverse; the click sound plays only after
        // unmuting.
        AY_AudioMgr.soundMute = !SoundToggle.isOn;
        UpdateSoundText();
        if(!AY_AudioMgr.soundMute)
            AY_AudioMgr.PlaySound("OnButtonClick");
    }

    void BtnOutSetting()
    {
        viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, SCREEN_FORWARD));
    }

    void BtnCheat()
    {
        DealCheat();
    }

    void BtnHowToPlay()
    {
        AY_GTA.TrackeventTutorialView("howtoplay", "btn_HTPSetting");
        viewManager.PopupDialogByDef("HowToPlayDialog");
    }

    static void BtnInvite()
    {
        FBHelper.ShowInviteDlg();
    }

    static void BtnToAppConfig()
    {
        RateHelper.HandleRateBtnClicked("btn_ToAppConfig");
    }

    void BtnSupport()
    {
        AY_WebView.ShowSupport();
    }

    void BtnRedeem()
    {
        viewManager.GotoScreen("RedeemScreen", GetEffectParam("RedeemScreen", viewName, SCREEN_BACK));
    }

    void BtnSendEmailConfig()
    {
        AY_RalbeVex.SendSupportMail();
    }

    void BtnLogout()
    {
        viewManager.PopupDialogByDef("LogoutDialog");
    }

    void BtnCheatDialog()
    {
        viewManager.PopupDialogByDef("CheatDialog");
    }

    void DealCheat()
    {
        if(!ifCheat)
        {
            // The first tap starts the window and later taps within 15 seconds of it add one. A
            // tap outside the window, or with a clock earlier than the start, resets the count to
            // zero without counting itself, so the next tap starts a new window. Example: 30 taps
            // within 15 seconds reach the default limit.
            if(cheatCount == 0)
            {
                cheatCount ++;
                timer = Time.time;
            }
            else if(Time.time - timer <= CHEAT_LIMIT && Time.time - timer >= 0)
            {
                cheatCount ++;
            }
            else
            {
                cheatCount = 0;
            }

            // Reaching the limit sets the static flag and shows the button; further taps are
            // ignored by the outer check.
            if(cheatCount >= ShowCheatClickCount)
            {
                ifCheat = true;
                SetCheatMode();
            }
        }
    }

    void SetCheatMode()
    {
        if(ifCheat)
        {
            OpenCheatMode();
        }
        else
        {
            CloseCheatMode();
        }
    }

    void CloseCheatMode()
    {
        if(CheatBtn != null)
        {
            CheatBtn.SetActive(false);
        }      
    }

    void OpenCheatMode()
    {
        if(CheatBtn != null)
        {
            CheatBtn.SetActive(true);
        }      
    }
}
