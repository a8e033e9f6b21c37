/*
 * Asks the player to allow notifications and promises hints. The hint count comes from the
 * nt_gift_hint app parameter, and an n of 0 or 1 picks the singular text.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class NotificationRequestDialog : AY_DialogView
{
    [SerializeField] private Text m_InfoText;

	public override void OnInit()
	{
		base.OnInit();
		AY_ViewUtil.TransformFullParent(rectTransform);
	}

    public override void OnLoad(object args)
    {
		base.OnLoad(args);
		int n = AY_Data.GetInt("appparams", "nt_gift_hint", ParamsUtils.GetDefault<int>("nt_gift_hint"));
        if (n <= 1) {
            m_InfoText.text = string.Format(AY_Localization.GetText("NotificationRequest_Single"), n);
        } else {
            m_InfoText.text = string.Format(AY_Localization.GetText("NotificationRequest_Plural"), n);
        }
    }

    protected override void InitButton()
	{
		BtnActions.Add("btn_Enter", BtnEnter);
		base.InitButton();
	}

    private void BtnEnter()
    {
        viewManager.CloseCurrDialogByDef();
        // Runs 0.6 seconds after closing. It records that the request was shown, registers local
        // notifications, and grants the hint count read again from the parameters.
        GameUtils.WaitForSecondsDo(0.6f, delegate {
            AY_Data.SetBool("eventrecorder", "NotificationRequestPop", true, true);
			AY_Notification.RegisterLocal(null);
            int n = AY_Data.GetInt("appparams", "nt_gift_hint", ParamsUtils.GetDefault<int>("nt_gift_hint"));
            HintMgr.IncreaseHint(n, 3, n + "_0", 1f);
        });
    }
}
