/*
 * Offers hints for sharing to Twitter or Facebook, and a path to the shop. OnInit shows each share
 * button, or a mask in its place, according to a saved per-platform flag. OnLoad writes the hint
 * amount from app parameters into the texts. Both share handlers follow the same path: wait a
 * frame, block input for setBtnDelay, and share. On success, each then hides that platform's
 * button and, if a reward is due, grants hints after the same delay.
 */
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine;
using UnityEngine.UI;

public class MoreHintDialog : AY_DialogView
{
    public GameObject FBShareMask;
    public GameObject FBSharebtn;
    public GameObject TwitterShareMask;
    public GameObject TwitterSharebtn;

	[SerializeField] private Text m_Share_FB_Gift;
	[SerializeField] private Text m_Share_TW_Gift;
	[SerializeField] private Text m_Info;

	public override void OnInit()
	{
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);

        // Both buttons start masked, and then the saved flags decide. A platform already shared
        // stays masked.
        SetTWShareBtnEnable(false);
        SetFBShareBtnEnable(false);

        UpdateFBShareBtn();
        UpdateTWShareBtn();
    }


    public override void OnLoad(object args)
    {
        base.OnLoad(args);


        UpdateView();
    }

    protected override void InitButton()
	{
		BtnActions.Add("btn_ShareF", BtnShareF);
		BtnActions.Add("btn_ShareT", BtnShareT);
		BtnActions.Add("btn_Shop", BtnShop);
		base.InitButton();
	}

    private void BtnShop()
    {
		AY_ViewManager.main.CloseCurrDialog(AY_EffectType.None);
		// Closes this dialog with no effect, then opens the shop with this dialog's name as the
		// load argument.
		AY_ViewManager.main.PopupDialogByDef("ShopDialog", "MoreHintDialog");
    }

	/// <summary>
	/// Shared delay in seconds, used both to block input and as the wait before hiding a button and
	/// granting hints.
	/// </summary>
	private static float setBtnDelay = 1f;

    public void BtnShareT()
    {
		GameUtils.WaitForFramesDo(1, delegate
		{
			AY_ViewManager.main.SetDisable(setBtnDelay);
			ShareHelper.Share(ShareHelper.Platform.Twitter, true, delegate (bool success, bool hasReward)
			{
				if (success)
				{
					// Input is blocked again on success to cover the wait before the button is
					// hidden.
					AY_ViewManager.main.SetDisable(setBtnDelay);
					GameUtils.WaitForSecondsDo(setBtnDelay, delegate
					{
						SetTWShareBtnEnable(false);
					});
					if (hasReward)
					{
						GameUtils.WaitForSecondsDo(setBtnDelay, delegate
						{
							int n = AY_Data.GetInt("appparams", "sa_gift_hint", ParamsUtils.GetDefault<int>("sa_gift_hint"));
							HintMgr.IncreaseHint(n, 3, n + "_0", 0.017f);
						});
					}
				}
				else
				{
					// On failure input comes back at once, so the player can try again.
					AY_ViewManager.main.SetEnable();
				}
			});
		});
    }

    public void BtnShareF()
    {
		GameUtils.WaitForFramesDo(1, delegate
		{
			AY_ViewManager.main.SetDisable(setBtnDelay);
			ShareHelper.Share(ShareHelper.Platform.Facebook, true, delegate (bool success, bool hasReward)
			{
				if (success)
				{
					AY_ViewManager.main.SetDisable(setBtnDelay);
					GameUtils.WaitForSecondsDo(setBtnDelay, delegate
					{
						SetFBShareBtnEnable(false);
					});
					if (hasReward)
					{
						GameUtils.WaitForSecondsDo(setBtnDelay, delegate
						{
							int n = AY_Data.GetInt("appparams", "sa_gift_hint", ParamsUtils.GetDefault<int>("sa_gift_hint"));
							HintMgr.IncreaseHint(n, 3, n + "_0", 0.017f);
						});
					}
				}
				else
				{
					viewManager.SetEnable();
				}
			});
		});
    }

    private void SetTWShareBtnEnable(bool enabled)
    {
        TwitterShareMask.SetActive(!enabled);
        TwitterSharebtn.SetActive(enabled);
    }

    private void SetFBShareBtnEnable(bool enabled)
    {
        FBShareMask.SetActive(!enabled);
        FBSharebtn.SetActive(enabled);
    }

    private void UpdateTWShareBtn()
    {
        // GetMeData is given false as its default, so a missing record leaves the button enabled.
        bool isSharedUnlocked = GameApp.player.GetMeData("apprecorder", "TwitterShare", false);
        SetTWShareBtnEnable(!isSharedUnlocked);
    }

    private void UpdateFBShareBtn()
    {
        bool isSharedUnlocked = GameApp.player.GetMeData("apprecorder", "FBShare", false);
        SetFBShareBtnEnable(!isSharedUnlocked);
    }

	private void UpdateView()
	{
		int n = AY_Data.GetInt("appparams", "sa_gift_hint", ParamsUtils.GetDefault<int>("sa_gift_hint"));
        // An n of 0 or 1 uses the singular text. m_Info gets n + n, the total for both platforms,
        // so n = 2 shows 4.
        if (n <= 1) {
            m_Share_FB_Gift.text = string.Format(AY_Localization.GetText("MoreHints3_Single"), n);
            m_Share_TW_Gift.text = string.Format(AY_Localization.GetText("MoreHints3_Single"), n);
        } else {
            m_Share_FB_Gift.text = string.Format(AY_Localization.GetText("MoreHints3_Plural"), n);
            m_Share_TW_Gift.text = string.Format(AY_Localization.GetText("MoreHints3_Plural"), n);
        }
		m_Info.text = string.Format(AY_Localization.GetText("MoreHints1"), n + n);
	}

}
