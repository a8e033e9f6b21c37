/*
 * Celebrates finishing a pack by showing its name and icon, the pack-up bonus and share reward
 * texts, and optionally the next pack. It offers sharing to Facebook or Twitter and a button back
 * to the play screen. OnLoad takes a Player.LevelWinInfo from the args and fills the view.
 * OnEnterEnd may pop a questionnaire or rating dialog and re-enables the screen, which OnInit
 * disabled, 0.3 seconds later. A successful share that carries a reward adds hints a second after
 * the share returns.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine.UI;
using RalbeVex.Public;

public class WinMainLevelScreen : AY_ScreenView {

    [SerializeField]
    private bool m_IconSetNativeSize = true;

    [SerializeField]
    private Text m_PackNameText;
    [SerializeField]
    private Image m_PackIconImage;
    [SerializeField]
    private Text m_BonuesText;
    [SerializeField]
    private Text m_ShareInfoText;

    /// <summary>
    /// Long sound played when the enter transition begins; empty disables it.
    /// </summary>
    [SerializeField]
    private string m_EnterBeginAudio = "AfterMain";

    /// <summary>
    /// When true, the next-pack button plays a "nextPack" animation before leaving the screen.
    /// </summary>
    [SerializeField]
    private bool m_HasNextPackView;
    [SerializeField]
    private Text m_NextPackNameText;
    [SerializeField]
    private Image m_NextPackIconImage;

    /// <summary>
    /// Holds the args of the last OnLoad; null if those were not a LevelWinInfo.
    /// </summary>
    Player.LevelWinInfo winInfo;

	public override void OnInit () {
        base.OnInit();

        AY_ViewUtil.TransformFullParent(rectTransform);
        SetDisable();
	}

    public override void OnLoad(object args)
    {
        base.OnLoad(args);

        if(m_PackIconImage != null)
        {
            // The icon starts fully transparent; SetImageSprite turns it white once a sprite is
            // set.
            m_PackIconImage.color = new Color(1, 1, 1, 0);
        }

        winInfo = args as Player.LevelWinInfo;
        UpdateView();
    }

    public override void OnEnterBegin()
    {
        base.OnEnterBegin();
        if(!string.IsNullOrEmpty(m_EnterBeginAudio))
        {
            AY_AudioMgr.PlayLongSound(m_EnterBeginAudio);
        }
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();

        // The questionnaire takes precedence; at most one of the two dialogs opens per entry.
        if(RateHelper.RequireShowQuestionnaire(winInfo.SelectedMainLevel))
        {
            PopupQuDialog();
        }
        else if(RateHelper.RequireShowRate(winInfo.SelectedMainLevel))
        {
            PopupRateDialog();
        }

        // Screen input returns only after this short delay.
        StartCoroutine(SetAndroidBackEnable());
    }

	protected override void InitButton ()
	{
        BtnActions.Add("btn_NextPack", BtnNextPack);
        BtnActions.Add("btn_MainShareT", BtnMainShareT);
        BtnActions.Add("btn_MainShareF", BtnMainShareF);
        BtnActions.Add("btn_AndroidBack", BtnNextPack);
        base.InitButton();
	}

    void PopupQuDialog()
    {
        // Disables the view manager, then opens the dialog one frame later and disables it again
        // with a longer argument.
        viewManager.SetDisable(0.3f);
        GameUtils.WaitForFramesDo(1, delegate
        {
            viewManager.PopupDialogByDef("QuestionnaireDialog");
            viewManager.SetDisable(1f);
        });
    }

    void PopupRateDialog()
    {
        viewManager.SetDisable(0.3f);
        GameUtils.WaitForFramesDo(1, delegate
        {
            viewManager.PopupDialogByDef("RateDialog");
            viewManager.SetDisable(1f);
        });
    }

    IEnumerator SetAndroidBackEnable()
    {
        yield return new WaitForSeconds(0.3f);
        SetEnable();
    }

	public static void BtnMainShareF () {
        GameUtils.WaitForFramesDo(1, delegate
        {
			AY_ViewManager.main.SetDisable (3);
            // The callback re-enables the main view manager disabled above; the reward runs only
            // if the share succeeded and grants a reward.
            ShareHelper.ShareStage(ShareHelper.Platform.Facebook, GameApp.player.SelectedMainLevel, 
                delegate(bool success, bool hasReward)
                {
                    AY_ViewManager.main.SetEnable();
                    if(success && hasReward)
                    {
                        GameUtils.WaitForSecondsDo(1f, delegate
                        {
                            int hint_num = AY_Data.GetInt("appparams", "share_gift_hint", 
                                ParamsUtils.GetDefault<int>("share_gift_hint"));
                            // The hint amount comes from the share_gift_hint config with its
                            // default; the "_1" tag suffix marks Facebook, while the Twitter path
                            // uses "_2".
                            HintMgr.IncreaseHint(hint_num, 3, hint_num + "_1");
                        });
                    }
                }
            );
        });
	}

	public static void BtnMainShareT () {
        GameUtils.WaitForFramesDo(1, delegate
        {
			AY_ViewManager.main.SetDisable (3);
			ShareHelper.ShareStage(ShareHelper.Platform.Twitter, GameApp.player.SelectedMainLevel, 
                delegate(bool success, bool hasReward)
                {
                    if(success && hasReward)
                    {
                        GameUtils.WaitForSecondsDo(1f, delegate
                        {
                            int hint_num = AY_Data.GetInt("appparams", "share_gift_hint", 
                                ParamsUtils.GetDefault<int>("share_gift_hint"));
                            // Same reward as Facebook, tagged "_2".
                            HintMgr.IncreaseHint(hint_num, 3, hint_num + "_2");
                        });
                    }
                }
            );
        });
    }

    void BtnNextPack()
    {
        if(m_HasNextPackView)
        {
            AY_ViewAnim anim = GetComponent<AY_ViewAnim>();
            if(anim != null)
            {
                // Declared first and assigned afterwards so the delegate can refer to itself and
                // unsubscribe when the animation completes, running the navigation once.
                UnityEngine.Events.UnityAction<object> OnNextPackComplete = null;
                OnNextPackComplete = delegate(object param)
                {
                    anim.onComplete.RemoveListener(OnNextPackComplete);
                    viewManager.GotoScreen("PlayGroundScreen", 
                        GetEffectParam("PlayGroundScreen", viewName, SCREEN_BACK));
                };
                // Disables the screen for the animation so the button cannot be pressed again.
                SetDisable();
                anim.onComplete.AddListener(OnNextPackComplete);
                anim.Play("nextPack");
            }
        }
        else
        {
            viewManager.GotoScreen("PlayGroundScreen", 
                GetEffectParam("PlayGroundScreen", viewName, SCREEN_BACK));
        }
    }

    void SetImageSprite(Image img, string path, bool setNativeSize = true)
    {
        Texture2D tex = StreamTextureLoader.FetchTexture(path);
        // Uses the cached texture if any; otherwise starts from the default texture, which
        // LoadTexture may replace through the ref.
        if(tex == null)
        {
            tex = StreamTextureLoader.GetTextureDefault();
            StreamTextureLoader.LoadTexture(path, ref tex);
        }
        // The sprite covers the whole texture with a centered pivot.
        img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), 
            new Vector2(0.5f, 0.5f));
        if(setNativeSize)
        {
            img.SetNativeSize();
        }
        // Restores full opacity after OnLoad made the icon transparent.
        img.color = Color.white;
    }

    void UpdateView()
    {
        string mainTitle = GameApp.levelMgr.GetMainLevelTitle(winInfo.SelectedMainLevel);
        m_PackNameText.text = string.Format(AY_Localization.GetText("WinMainLevel1"), mainTitle.ToUpper());
        if(m_PackIconImage != null)
        {
            int pack = winInfo.SelectedMainLevel;
            // Three-digit file names: pack 7 gives "007", pack 15 gives "015".
            string path = (pack > 9) ? "GameSprite/PackIcon/0" + pack : 
                "GameSprite/PackIcon/00" + pack;

            SetImageSprite(m_PackIconImage, path, m_IconSetNativeSize);
        }

        
        int bonus_num = 0;
        bonus_num = AY_Data.GetInt("appparams", "levelup_reward", 
            ParamsUtils.GetDefault<int>("levelup_reward"));

        // Bonus text appears only if this win grants the pack reward and the configured amount is
        // at least 1; 1 uses the singular key, 2 and up the plural.
        if(winInfo.HasMainLevelReward && bonus_num >= 1)
        {
            if(bonus_num == 1)
            {
                m_BonuesText.text = String.Format(AY_Localization.GetText("WinMainLevel2_Single"), bonus_num);
            }
            else
            {
                m_BonuesText.text = String.Format(AY_Localization.GetText("WinMainLevel2_Plural"), bonus_num);
            }
        }
        else
        {
            m_BonuesText.text = string.Empty;
        }

        bonus_num = AY_Data.GetInt("appparams", "share_gift_hint", ParamsUtils.GetDefault<int>("share_gift_hint"));
        if(m_ShareInfoText != null)
        {
            // Share text uses the singular key for 0 or 1 hints.
            if(bonus_num <= 1)
            {
                m_ShareInfoText.text = String.Format(AY_Localization.GetText("WinMainLevel5_Single"), bonus_num);
            }
            else
            {
                m_ShareInfoText.text = String.Format(AY_Localization.GetText("WinMainLevel5_Plural"), bonus_num);
            }
        }

        // The finished pack comes from winInfo, the next one from the player's current selection.
        string nextMainTitle = GameApp.levelMgr.GetMainLevelTitle(GameApp.player.SelectedMainLevel);
        if(m_NextPackNameText != null)
        {
            m_NextPackNameText.text = string.Format(AY_Localization.GetText("WinNextMainLevel"), nextMainTitle.ToUpper());
        }
        if(m_NextPackIconImage != null)
        {
            int pack = GameApp.player.SelectedMainLevel;
            string path = (pack > 9) ? "GameSprite/PackIcon/0" + pack : 
                "GameSprite/PackIcon/00" + pack;

            SetImageSprite(m_NextPackIconImage, path, m_IconSetNativeSize);
        }
    }
}
