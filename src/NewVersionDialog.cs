/*
 * Announcement dialog whose Go button closes it and then acts on the m_GoItem set in the
 * inspector. CreatePuzzle opens the puzzle-creation screen, DailyPuzzle starts the daily puzzle,
 * and None does nothing more.
 */
using UnityEngine;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class NewVersionDialog : AY_DialogView
{
	public enum GoItem
	{
		None,
		CreatePuzzle,
		DailyPuzzle,
	}

	[SerializeField] private GoItem m_GoItem;

	public override void OnInit()
	{
		AY_ViewUtil.TransformFullParent(rectTransform);
		base.OnInit();
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_Go", BtnGo);
		base.InitButton();

	}

	private void GoDailyPuzzle()
	{
		AY_GTA.TrackeventDailyLevelEnter(GameApp.player.GetDailyLevelState(), "HomeScreen");
		GameApp.player.SaveDailyTopReachedLevel();
		// The daily entry is logged and the top reached level saved before this check. Only an
		// effective daily level opens the playground in Daily mode; otherwise a failure dialog
		// pops up.
		if (GameApp.levelMgr.IsEffectiveDailyLevel)
		{
			GameApp.Mode = GameMode.Daily;
			AY_ViewManager.main.GotoScreenForward("PlayGroundScreen");
		}
		else
		{
			AY_ViewManager.main.PopupDialogByDef("DailyFailedDialog");
		}
	}

	private void BtnGo()
    {
		viewManager.CloseCurrDialogByDef();
        if (m_GoItem == GoItem.CreatePuzzle)
		{
            viewManager.GotoScreenForward("CreatePuzzleScreen");
        }
		else if (m_GoItem == GoItem.DailyPuzzle)
		{
			GoDailyPuzzle();
		}
    }
}
