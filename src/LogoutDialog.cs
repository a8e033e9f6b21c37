/*
 * Confirmation dialog whose one button closes the current dialog and then disconnects Facebook
 * through FBHelper.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;

public class LogoutDialog : AY_DialogView
{
	public override void OnInit()
	{
		AY_ViewUtil.TransformFullParent(rectTransform);
		base.OnInit();
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_LogoutFB", BtnLogoutFB);
		base.InitButton();
	}

	private static void BtnLogoutFB()
	{
		AY_ViewManager.main.CloseCurrDialogByDef();
		FBHelper.DisConnectFB();
	}
}
