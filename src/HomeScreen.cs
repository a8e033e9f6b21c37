/*
 * Runs the home menu. The hint label stays in sync through HintMgr listeners that are added in
 * OnLoad and removed in OnUnload. The daily-puzzle button and logo are refreshed on load, when the
 * app regains focus, and before the daily entry is handled. Pressing the daily button either
 * starts the daily puzzle or opens FinishDailyDialog as a sub-view. That dialog's enter,
 * begin-close and close listeners share winDailyView with the Android back handler to control
 * input and decide what happens next. On the first run of a new version, a one-time check fixes
 * player progress and may show the new-version dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class HomeScreen : AY_ScreenView
{
	public Text HintCount;

	public string m_PackScreenName = "MainLevelScreen"; 

	public GameObject btnDaily;
	public GameObject logoDaily;

	public AY_ViewType m_SettingViewType;
	public GameObject m_Particle;
	/// <summary>
	/// When false, the finish dialog is not closed here on exit; only the winDailyView reference is
	/// cleared.
	/// </summary>
	public bool m_CloseWinviewOnExit=true;

	CanvasGroup homeCanvasGroup;
	/// <summary>
	/// Non-null only while FinishDailyDialog is open; IsDailyWinState and the back button rely on
	/// this.
	/// </summary>
	AY_DialogView winDailyView;

	public override void OnInit ()
	{
		base.OnInit ();
        GameUtils.DailySurplusTime();
		homeCanvasGroup = GetComponent<CanvasGroup>();
	}

	public override void OnLoad (object args)
	{
		base.OnLoad (args);

		// The argument is ignored because the handler reads HintMgr.hintCount directly, so this
		// call only draws the current count once.
		OnHintCountChanged (0);
	
		HintMgr.onHintIncrease.AddListener (OnHintCountChanged);
		HintMgr.onHintDecrease.AddListener (OnHintCountChanged);

		UpdateDailyPuzzleBtn ();
		GameUtils.WaitForFramesDo (10, () => {
		});
	}

	public override void OnEnterEnd ()
	{
		base.OnEnterEnd ();
		if (GameApp.NewVersionFirstRun) {
			OnNewVersionOnce ();
		}
	}

	void OnApplicationFocus(bool isFocus){
		if (isFocus) {
			UpdateDailyPuzzleBtn ();
		}
	}

	void OnNewVersionOnce(){
		int verCode = AY_Data.GetInt ("appcfg", "ver", 0);
		// The key includes the version code, so this block runs once per version. The flag is set
		// before the fix-up and the dialog.
		if (!AY_Data.GetBool ("apprecorder", "VersionRun" + verCode, false)) {
			AY_Data.SetBool ("apprecorder", "VersionRun" + verCode, true, true);
			GameApp.player.TryFixProcess ();
			int oldVer = AY_RalbeVex.GetVersionBeforeUpdate ();
			// The dialog appears only when the tens part of the version code rises. For example,
			// 19 to 23 gives 1 < 2 and shows it, while 21 to 23 gives 2 = 2 and does not.
			if (Mathf.FloorToInt (verCode / 10.0f) > Mathf.FloorToInt (oldVer / 10.0f)) {
				AY_ViewManager.main.PopupDialogByDef ("NewVersionDialog");
			}
		}
	}

	public override void OnUnload ()
	{
		HintMgr.onHintIncrease.RemoveListener (OnHintCountChanged);
		HintMgr.onHintDecrease.RemoveListener (OnHintCountChanged);
		base.OnUnload ();
	}

	protected override void InitButton ()
	{
		BtnActions.Add ("btn_MainLevel", BtnMainLevel);
		BtnActions.Add ("btn_LeaderBoard", BtnLeaderBoard);
		BtnActions.Add ("btn_Setting", BtnSetting);
		BtnActions.Add ("btn_Shop", BtnShop);
		BtnActions.Add ("btn_DailyLevel", BtnDailyLevel);
		BtnActions.Add ("btn_CreatePuzzle", BtnCreatePuzzle);
		BtnActions.Add ("btn_FetchPuzzle", BtnFetchPuzzle);
		BtnActions.Add ("btn_AndroidBack", BtnAndroidBack);
		base.InitButton ();
	}

	void BtnFetchPuzzle(){
		viewManager.PopupDialogByDef ("FetchPuzzleDialog");
	}

	void BtnCreatePuzzle(){
		viewManager.GotoScreenForward ("CreatePuzzleScreen");
	}

	void BtnDailyLevel()
	{
		UpdateDailyPuzzleBtn ();
		AY_GTA.TrackeventDailyLevelEnter (GameApp.player.GetDailyLevelState (), "HomeScreen");
		GameApp.player.SaveDailyTopReachedLevel ();
		if (GameApp.levelMgr.IsEffectiveDailyLevel) {
			GameApp.Mode = GameMode.Daily;
			viewManager.GotoScreen ("PlayGroundScreen", 
				GetEffectParam("PlayGroundScreen", viewName, 
					0, SCREEN_FORWARD));
		} else {
			// Input is disabled while the dialog opens. OnDailyWinEnterEnd enables it again but
			// makes the home canvas group non-interactable, and OnDailyWinClose restores the
			// group.
			SetDisable ();
			winDailyView = AddView (AY_ViewType.Dialog, "FinishDailyDialog",
				GetEffectParam ("FinishDailyDialog", viewName,
					SUB_VIEW_OPEN)) as AY_DialogView;
			winDailyView.SetIgnoreParentInteractable (true);
			winDailyView.onEnterEnd.AddListener (OnDailyWinEnterEnd);
			winDailyView.onBeginClose.AddListener (OnDailyWinBeginClose);
			winDailyView.onClose.AddListener (OnDailyWinClose);
		}
	}

	/// <summary>
	/// The listener removes itself, so this runs once per dialog. Detail 1 takes the play path; any
	/// other value, such as the 0 sent by the back button, returns to home.
	/// </summary>
	void OnDailyWinBeginClose(int detail){
		winDailyView.onBeginClose.RemoveListener (OnDailyWinBeginClose);
		// Declared as null first so that the lambda can refer to itself when it removes its own
		// onClose listener.
		UnityEngine.Events.UnityAction<int> winDailyViewClose = null;
		if (detail != 1) {
			// Stops the dialog's own close so that this screen can close it with its own
			// transition, or leave it and only drop the reference.
			winDailyView.CancelClose ();
			winDailyViewClose = (d) => {
				winDailyView.onClose.RemoveListener (winDailyViewClose);
				GetEffectParam ("HomeScreen", null,
					0, SCREEN_BACK);
				winDailyView = null;
			};
			if (m_CloseWinviewOnExit) {
				winDailyView.onClose.AddListener (winDailyViewClose);
				CloseView (winDailyView, true, 
					GetEffectParam(viewName, "FinishDailyDialog",  
						0, SUB_VIEW_CLOSE));
			} else {
				winDailyViewClose (winDailyView.closeDetail);
			}
		} else {
			winDailyViewClose = (d) => {
				winDailyView.onClose.RemoveListener (winDailyViewClose);
				winDailyView = null;
			};
			if (m_CloseWinviewOnExit) {
				winDailyView.onClose.AddListener (winDailyViewClose);
				GameApp.Mode = GameMode.Daily;
				viewManager.GotoScreen ("PlayGroundScreen", 
					GetEffectParam("PlayGroundScreen", viewName, 
						0, SCREEN_FORWARD));
				// If the screen change has already closed the dialog, the onClose listener has
				// nulled winDailyView, and this check skips a second close.
				if (winDailyView != null) {
					CloseView (winDailyView, true, 
						GetEffectParam(viewName, "FinishDailyDialog",  
							1, SUB_VIEW_CLOSE));
				}
			} else {
				winDailyViewClose (winDailyView.closeDetail);
			}
		}
	}

	void OnDailyWinClose(int detail){
		if (homeCanvasGroup != null) {
			homeCanvasGroup.interactable = true;
		}
	}

	void OnDailyWinEnterEnd(int detail){
		SetEnable ();
		if (homeCanvasGroup != null) {
			homeCanvasGroup.interactable = false;
		}
	}

	void BtnLeaderBoard()
	{
		FBHelper.ShowLeaderBoard ();
	}

	void BtnSetting()
	{
		// The inspector choice decides whether settings open as a popup dialog or as a full
		// screen.
		if (m_SettingViewType == AY_ViewType.Dialog) {
			viewManager.PopupDialogByDef ("SettingDialog", GetEffectParam("SettingDialog", viewName, DIALOG_OPEN));
		} else {
			viewManager.GotoScreen ("SettingScreen", GetEffectParam("SettingScreen", viewName, SCREEN_BACK));
		}
	}

	void BtnShop()
	{
		viewManager.PopupDialogByDef ("ShopDialog");
	}

	void BtnMainLevel()
	{
		AY_GTA.TrackeventStartClick ("btn_MainLevel");
		viewManager.GotoScreen (m_PackScreenName, GetEffectParam(m_PackScreenName, viewName, SCREEN_FORWARD));
	}

	void BtnAndroidBack()
	{
		// While the finish dialog is open and interactable, the back key acts like a non-play
		// close by sending detail 0. Otherwise the app is moved to the background.
		if (IsDailyWinState () && winDailyView.interactable) {
			winDailyView.onBeginClose.Invoke (0);
		} else {
			AY_RalbeVex.MoveTaskToBack();
		}
	}

	bool IsDailyWinState(){
		return winDailyView != null;
	}

	void OnHintCountChanged(int count) 
	{
		if (HintCount != null) {
			HintCount.text = HintMgr.hintCount.ToString();
		}
	}

	public void UpdateDailyPuzzleBtn(){
		if (logoDaily != null) {
			// The logo shows only when the daily level can be played. The button shows whenever
			// the daily level is reasonable, so it can be visible without the logo and then opens
			// FinishDailyDialog.
			logoDaily.SetActive (GameApp.levelMgr.IsEffectiveDailyLevel);
		}
		if(!GameApp.levelMgr.IsReasonableDailyLevel)
		{
			btnDaily.SetActive (false);
		}
		else
		{
			btnDaily.SetActive (true);
		}
	}
}
