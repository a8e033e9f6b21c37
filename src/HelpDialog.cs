/*
 * Help menu with three buttons: one opens the support web view, and two log a tutorial event to
 * AY_GTA with a tutorial name and button name before popping up their dialogs.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;

public class HelpDialog : AY_DialogView
{
	public override void OnInit()
	{
		AY_ViewUtil.TransformFullParent(rectTransform);
		base.OnInit();
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_HTPHelp", BtnHowToPlay);
		BtnActions.Add("btn_Stack", BtnStack);
		BtnActions.Add("btn_SendEmailConfig", BtnSendEmailConfig);
		base.InitButton();
	}

	private static void BtnSendEmailConfig()
	{
		AY_WebView.ShowSupport();
	}

	private static void BtnStack()
    {
		AY_GTA.TrackeventTutorialView("iamstuck", "btn_stuckHelp");
		AY_ViewManager.main.PopupDialogByDef("StackDialog");
	}

	private static void BtnHowToPlay()
	{
		AY_GTA.TrackeventTutorialView("howtoplay", "btn_HTPHelp");
		AY_ViewManager.main.PopupDialogByDef("HowToPlayDialog");
	}
}
