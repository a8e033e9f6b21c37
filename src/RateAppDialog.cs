/*
 * Logs a rate-view event when initialised. Its one button closes the dialog and passes
 * btn_ToAppWin to RateHelper.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;

public class RateAppDialog : AY_DialogView
{
	public override void OnInit()
	{
		AY_ViewUtil.TransformFullParent(rectTransform);
		AY_GTA.TrackeventRateView();
		base.OnInit();
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_ToAppWin", BtnToAppWin);
		base.InitButton();
	}

	private static void BtnToAppWin()
	{
		AY_ViewManager.main.CloseCurrDialogByDef();
		RateHelper.HandleRateBtnClicked("btn_ToAppWin");
	}
}
