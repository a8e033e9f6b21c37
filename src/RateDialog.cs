/*
 * Star-rating dialog where five star buttons set the level. OK closes the dialog, then opens the
 * email dialog for fewer than five stars or the app rating dialog for five.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class RateDialog : AY_DialogView
{
	public Image[] RateStar;
	public Sprite WhiteStar;
	public Sprite YellowStar;

	/// <summary>
	/// Reset to 5 on every load, so a reopened dialog starts at five stars.
	/// </summary>
	private int selectedLevel = 5;

	public override void OnInit()
	{
		base.OnInit();
		AY_ViewUtil.TransformFullParent(rectTransform);
	}

	public override void OnLoad(object args)
	{
		base.OnLoad(args);

		SetStarLevel(5);
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_Star1", BtnStar1);
		BtnActions.Add("btn_Star2", BtnStar2);
		BtnActions.Add("btn_Star3", BtnStar3);
		BtnActions.Add("btn_Star4", BtnStar4);
		BtnActions.Add("btn_Star5", BtnStar5);
		BtnActions.Add("btn_OK", BtnOK);
		base.InitButton();
	}

	private void SetStarLevel(int level)
	{
		// Stars with an index below level get the yellow sprite. Level 3 makes indexes 0 to 2
		// yellow and 3 to 4 white. RateStar needs at least five images.
		for (int i = 0; i < 5; i++) {
			RateStar[i].sprite = (i < level) ? YellowStar : WhiteStar;
		}
		selectedLevel = level;
	}

	private void BtnStar5()
	{
		SetStarLevel(5);
	}

	private void BtnStar4()
	{
		SetStarLevel(4);
	}

	private void BtnStar3()
	{
		SetStarLevel(3);
	}

	private void BtnStar2()
	{
		SetStarLevel(2);
	}

	private void BtnStar1()
	{
		SetStarLevel(1);
	}

	private void BtnOK()
	{
		viewManager.CloseCurrDialogByDef();
		if (selectedLevel < 5) {
			viewManager.PopupDialogByDef("SendEmailDialog");
		} else {
			viewManager.PopupDialogByDef("RateAppDialog");
		}
	}
}
