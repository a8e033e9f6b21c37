/*
 * Runs the puzzle play screen. On load it builds the level for the current game mode (normal,
 * daily or fetched puzzle), hands it to the CoreController and subscribes to the controller's
 * events. Named button handlers registered in InitButton manage hints, the solution, reload, help
 * and back, and most of them do nothing once every answer is right. When the controller reports a
 * finished level, a dialog for that mode opens, and its begin-close handler either loads the next
 * level in place or moves to another screen. Hint text and button visibility are recomputed
 * whenever the hint count changes. Ad banner visibility depends on how much canvas height is left
 * after the answer layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SYVORIX.UIFrame;
using SimpleJSON;
using RalbeVex.Public;

public class PlayGroundScreen : AY_ScreenView {

	/// <summary>
	/// Chooses what GetTitleDefault shows while no letters are pressed; ImageTitle yields empty
	/// text and also makes InitCurrLevel activate m_TitleImage.
	/// </summary>
	public enum TitleDefault{
		PackTitle,
		PackSpecTitle,
		Trace,
		ImageTitle
	}
	#region Inspector Editable

	[SerializeField]
	private CoreController m_CoreController;
	[SerializeField]
	private TitleDefault m_TitleDefault = TitleDefault.PackTitle;
	[SerializeField]
	private string m_SpecTitleTag = null;

	[SerializeField]
	private ITitleUpdater m_TitleUpdater = null;
	[SerializeField]
	private ITitleAnim m_TitleAnim = null;
	[SerializeField]
	private GameObject m_RevealLetterParticle;

	/// <summary>
	/// When false, a win dialog whose next step leaves this screen is not closed here, and its
	/// close handler runs at once with the dialog's closeDetail.
	/// </summary>
	[SerializeField]
	private bool m_CloseWinviewOnExit = true;
	/// <summary>
	/// When true, the title shows the GetTitleDefault text while nothing is pressed; when false,
	/// the title is left empty.
	/// </summary>
	[SerializeField]
	private bool m_ReleasedShowDfltTitle = true;

	[SerializeField]
	private GameObject m_TitleImage = null;
	[SerializeField]
	private UnityEngine.UI.Text m_TitleText = null;
	[SerializeField]
	private UnityEngine.UI.Text m_SolvedText = null;

	[SerializeField]
	private PromptBar m_StuckPrompt;
	[SerializeField]
	private PromptBar m_TutorialPrompt;
	[SerializeField]
	private UnityEngine.UI.Text m_TutorialBarText=null;

	/// <summary>
	/// Number of char-click sound variants cycled by AudioOnCharClick; it is a modulo divisor, so
	/// it must be above zero.
	/// </summary>
	[SerializeField]
	private int m_CharClickAudioCount = 1;
	[SerializeField]
	private int m_WordRightAudioCount = 1;
	/// <summary>
	/// Canvas height reserved for content outside the answer area, subtracted in
	/// GetAdBannerMaxHeight.
	/// </summary>
	[SerializeField]
	private float m_CntHeightOutAnswer=1400;

	[SerializeField]
	private GameObject m_ReloadButton;
	[SerializeField]
	private GameObject m_HintButton;
	[SerializeField]
	private GameObject m_HintOverButton;
	[SerializeField]
	private GameObject m_MoreHintButton;
	[SerializeField]
	private GameObject m_SolutionButton;
	[SerializeField]
	private GameObject m_GuidHintButton;
	/// <summary>
	/// Index 0 is the normal solution sprite set by SetButtonDefault; index 1 is shown after a
	/// solution has been used.
	/// </summary>
	[SerializeField]
	private Sprite[] m_SolutionSprites;

	#endregion  // Inspector Editable

	private string btnClickAudio="OnButtonClick";

	[SerializeField]
	private UnityEngine.UI.Text m_HintCountText = null;

	/// <summary>
	/// When true, the more-hint button always opens the shop dialog.
	/// </summary>
	[SerializeField]
	bool m_MoreHintBtnOpenShop = false;

	private Player player
	{
		get { return GameApp.player; }
	}

	private LevelMgr levelMgr
	{
		get { return GameApp.levelMgr; }
	}

	#region Protected Methods
	/// <summary>
	/// Maps button names to handlers before the base registration; both back buttons share BtnBack.
	/// </summary>
	protected override void InitButton()
	{
		BtnActions.Add("btn_Help", OnHelpBtnClick);
		BtnActions.Add("btn_Reload", OnBtnReloadClick);
		BtnActions.Add("btn_Hint", OnBtnHintClick);
		BtnActions.Add("btn_MoreHint", OnMoreHintBtnClick);
		BtnActions.Add("btn_AddHint", OnAddHintBtnClick);
		BtnActions.Add("btn_Solution", OnSolutionBtnClick);
		BtnActions.Add("btn_Back", BtnBack);
		BtnActions.Add("btn_AndroidBack",BtnBack);
		BtnActions.Add("btn_GuidHint", OnGuidHintBtnClick);
		base.InitButton();
	}

	#endregion // Protected Methods

	#region Private Methods


	/// <summary>
	/// Level numbers that get the tutorial prompt and the guide-hint button, filled once in OnInit.
	/// </summary>
	private List<int>tutorialLevels=new List<int>{};
	
	public override void OnInit()
	{
		base.OnInit();
		string tutorialLevelsStr=AY_Data.GetString("gameparams","tutorial_levels",ParamsUtils.GetDefault<string>("tutorial_levels"));
		// Splits a value such as "1,2,5" into 1, 2 and 5 and drops empty entries; a token that
		// fails to parse is added as 0, since TryParse leaves zero in its out value.
		string[] arr=tutorialLevelsStr.Split(new char[]{','},System.StringSplitOptions.RemoveEmptyEntries);
		foreach(string levelStr in arr){
			int level;
			int.TryParse(levelStr,out level);
			tutorialLevels.Add(level);
		}
		
		//add Listener for hint
		HintMgr.onHintIncrease.AddListener(OnHintCountChanged);
		HintMgr.onHintDecrease.AddListener(OnHintCountChanged);
			
		// The hint listeners are removed in OnUninit, while this listener is removed in
		// OnExitBegin.
		viewManager.AddListener("adinterstitial_hide",OnADMouseUp);
		m_CoreController.Init();
	}

	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		// The level is built first, then StartPlay subscribes to the controller's events.
		InitCurrLevel();
		FitAdBanner(false);

		StartPlay();
	}
	public override void OnUninit()
	{
		base.OnUninit();
		HintMgr.onHintIncrease.RemoveListener(OnHintCountChanged);
		HintMgr.onHintDecrease.RemoveListener(OnHintCountChanged);
	}
	public override void OnEnterEnd()
	{
		base.OnEnterEnd();

		// Input stays disabled through the character enter animation, which starts two frames
		// later; its callback re-enables input, starts tutorial or solution playback and checks
		// the one-off condition events.
		SetDisable();
		m_CoreController.InitCharacters();
		WaitForFramesDo(2, () => {
			m_CoreController.PlayCharEnterAnim(()=>{
				SetEnable();
				StartForTutorial();
				CheckConditionEvents();
			});
		});
	}
	public override void OnExitBegin()
	{
		base.OnExitBegin();
		// Prompts are closed immediately rather than animated, and simulated play stops before the
		// exit animation starts.
		if(m_StuckPrompt != null)
		{
			m_StuckPrompt.CloseNow();
		}
		if(m_TutorialPrompt != null)
		{
			m_TutorialPrompt.CloseNow();
		}
		m_CoreController.StopSimulatePlay();
		m_CoreController.PlayCharExitAnim();
		viewManager.RemoveListener("adinterstitial_hide",OnADMouseUp);
	}
	
	private void OnGuidHintBtnClick()
	{
		// Only the click sound is played; there is no other action here for the guide button.
		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
	}

	private void OnWordRight()
	{
		UpdateHintButton();
	}

	private void OnCoreStuck()
	{
		// When the player is stuck, the reload button spins and EventStuckMention is passed to
		// player.ConditionEvent under the "StackMention" key.
		RotationAnim rotationAnim = m_ReloadButton.GetComponent<RotationAnim>();
		if(rotationAnim != null) rotationAnim.StartRotate();
		player.ConditionEvent("StackMention", EventStuckMention);
	}

	private void OnCoreCharClickOver()
	{
		player.ConditionEvent("SwipeMention", EventSwipeMention);
	}

	/// <summary>
	/// Chooses among the hint, hint-over, more-hint and solution buttons. If the controller refuses
	/// hints and every answer is right, the method returns without touching any button, the guide
	/// button included. If hints are refused otherwise, hint-over and solution show. If hints are
	/// allowed, more-hint takes the place of hint when the count is zero or less.
	/// </summary>
	private void UpdateHintButton()
	{
		if(!m_CoreController.CanUseHint())
		{
			if(m_CoreController.IsAllAnswerRight()) return;
			m_HintButton.SetActive(false);
			m_HintOverButton.SetActive(true);
			m_MoreHintButton.SetActive(false);
			if(m_SolutionButton){
				m_SolutionButton.SetActive(true);
			}
		}
		else 
		{
			if(m_SolutionButton){
				m_SolutionButton.SetActive(false);
			}
			m_HintOverButton.SetActive(false);
			if (HintMgr.hintCount<=0)
			{
				m_MoreHintButton.SetActive(true);
				m_HintButton.SetActive(false);
			}
			else 
			{
				m_HintButton.SetActive(true);
				m_MoreHintButton.SetActive(false);
			}
		}

		// The guide-hint button shows only on levels listed in tutorialLevels.
		if(tutorialLevels.IndexOf(m_CoreController.level) > -1)
		{
			m_GuidHintButton.SetActive(true);
		}
		else
		{
			m_GuidHintButton.SetActive(false);
		}
	}
	private void HintCountUpdate()
	{
		// The localized "HintCount" text is a format with {0}; if it is missing or empty, the bare
		// count is shown, e.g. "3".
		string _HintCount=AY_Localization.GetText("HintCount");
		_HintCount=string.IsNullOrEmpty(_HintCount)?"{0}":_HintCount;
		
		m_HintCountText.text=string.Format(_HintCount,HintMgr.hintCount.ToString());
		
	}
	private void OnHintCountChanged(int count)
	{
		HintCountUpdate();
		UpdateHintButton();
	}
	private void OnAddHintBtnClick()
	{
		// Adds hints through HintMgr with fixed arguments and then refreshes the count text.
		HintMgr.IncreaseHint(10, 5,"5_0",0.017f);
		HintCountUpdate();
	}
	private void OnMoreHintBtnClick()
	{
		// Ignored once every answer is right. Otherwise the shop opens when m_MoreHintBtnOpenShop
		// is set; if not, MoreHintDialog opens while either the FBShare or the TwitterShare flag
		// is still false, and the shop opens only once both are true.
		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
		else
		{
			return;
		}
		
		if(m_MoreHintBtnOpenShop)
		{
			viewManager.PopupDialogByDef("ShopDialog","PlayGroundScreen");
		}
		else if (!AY_Data.GetBool("apprecorder","FBShare",false)||!AY_Data.GetBool("apprecorder","TwitterShare",false))
		{
			viewManager.PopupDialogByDef("MoreHintDialog",null);
		}
		else
		{
			viewManager.PopupDialogByDef("ShopDialog","PlayGroundScreen");
		}
	}
	private void OnBtnHintClick()
	{
		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
		else
		{
			return;
		}
		// A hint is deducted only when UseHint reports that it was used.
		bool hintUsed = m_CoreController.UseHint(true);
		if (hintUsed) HintMgr.DecreaseHint(1);
		HintCountUpdate();
		
		UpdateHintButton();
	}
	private void OnBtnReloadClick()
	{
		// Prompts and the reload spin are cleared before the guard, so they stop even when the
		// reset is skipped because all answers are right.
		if(m_StuckPrompt != null)
		{
			m_StuckPrompt.Close();
		}
		if(m_TutorialPrompt != null)
		{
			m_TutorialPrompt.CloseNow();
		}
		RotationAnim rotationAnim = m_ReloadButton.GetComponent<RotationAnim>();
		if(rotationAnim != null) rotationAnim.StopRotate(true,true);

		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
		else
		{
			return;
		}
		// The reset runs StartForTutorial as its callback and passes the current solution mode
		// through.
		m_CoreController.Reset(new System.Action(StartForTutorial),m_CoreController.inSolution,false);
		UpdateHintButton();
	}
	private void OnHelpBtnClick()
	{
		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
		else
		{
			return;
		}
		viewManager.PopupDialogByDef("HelpDialog",null);
	}

	/// <summary>
	/// Cost read from appparams by the solution handlers and kept so OnShopDialogClose can charge
	/// it after the shop closes.
	/// </summary>
	private int solCostHint = 1;
	/// <summary>
	/// A shop close with detail 1 applies the solution at the stored cost; input is re-enabled in
	/// every case.
	/// </summary>
	private void OnShopDialogClose(int detail){
		viewManager.GetDialog("ShopDialog").onClose.RemoveListener(OnShopDialogClose);
		if(detail == 1){
			UseSolution(solCostHint);
		}
		SetEnable();
	}
	private void OnSlnConfirmDlgClose(int detail){
		viewManager.GetDialog("SolutionConfirmDialog").onClose.RemoveListener(OnSlnConfirmDlgClose);
		// On confirmation the cost is read again. If hints are short, e.g. 0 against a cost of 1,
		// input is disabled and the shop opens, and the solution waits for OnShopDialogClose;
		// otherwise it is applied now.
		if(detail == 1){
			solCostHint = AY_Data.GetInt("appparams","sol_cost_hint",ParamsUtils.GetDefault<int>("sol_cost_hint"));
			if(HintMgr.hintCount < solCostHint)
			{
				SetDisable();
				viewManager.PopupDialogByDef("ShopDialog","PlayGroundScreen");
				viewManager.GetDialog("ShopDialog").onClose.AddListener(OnShopDialogClose);

			}
			else
			{
				UseSolution(solCostHint);
			}
		}
	}
	private void OnSolutionBtnClick()
	{
		if(m_CoreController.levelInfo == null || !m_CoreController.IsAllAnswerRight())
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
		else
		{
			return;
		}
		solCostHint = AY_Data.GetInt("appparams","sol_cost_hint",ParamsUtils.GetDefault<int>("sol_cost_hint"));
		// Confirmation is asked only while IsSolutioned is false and the cost is positive;
		// otherwise the solution is applied at no cost, e.g. with a configured cost of 0.
		if(!m_CoreController.IsSolutioned() && solCostHint > 0)
		{
			viewManager.PopupDialogByDef("SolutionConfirmDialog",null);
			viewManager.GetDialog("SolutionConfirmDialog").onClose.AddListener(OnSlnConfirmDlgClose);
		}
		else{
			UseSolution(0);
		}
	}
	/// <summary>
	/// solCostHint param just for the confirmation of HintMgr.hintCount is enough for using solution
	/// </summary>
	/// <param name="solCostHint"></param>
	public void UseSolution(int solCostHint){
		// Closes both prompts, deducts the given cost (0 when free), stops the reload spin and
		// starts the controller's solution. The solution button then shows sprite 1 and stays
		// non-interactable until SetButtonDefault runs on the next level load.
		if(m_TutorialPrompt != null)
		{
			m_TutorialPrompt.CloseNow();
		}
		if(m_StuckPrompt != null)
		{
			m_StuckPrompt.CloseNow();
		}
		HintMgr.DecreaseHint(solCostHint);
		RotationAnim rotationAnim = m_ReloadButton.GetComponent<RotationAnim>();
		if(rotationAnim != null) rotationAnim.StopRotate(true,false);
		m_CoreController.UseSolution();
		m_SolutionButton.GetComponent<UnityEngine.UI.Image>().sprite = m_SolutionSprites[1];
		m_SolutionButton.GetComponent<AY_Button>().interactable = false;
		HintCountUpdate();
		UpdateHintButton();

	}

	private void OnADMouseUp()
	{
		// After an interstitial hides, the controller's current selection is ended with
		// OnFinishSelect(false).
		m_CoreController.OnFinishSelect(false);
	}

	private void CheckConditionEvents()
	{
		// Normal mode checks three one-off events, Daily only the how-to-play one, and Fetched
		// none.
		if (GameApp.Mode == GameMode.Normal)
		{
			player.ConditionEvent("FirstHTP", EventFirstHTP);
			player.ConditionEvent("SizeMention", EventSizeMention);
			player.ConditionEvent("NotificationRequestPop", EventNotificationRequestPop);
		}
		else if(GameApp.Mode == GameMode.Daily)
		{
			player.ConditionEvent("FirstHTP", EventFirstHTP);
		}
	}

	/// <summary>
	/// Subscribes to the controller; StopPlay removes the same listeners but not the two sound
	/// actions, and also uninitializes the level.
	/// </summary>
	private void StartPlay()
	{
		m_CoreController.onLevelUp.AddListener(OnLevelUp);
		m_CoreController.onWordRight.AddListener(OnWordRight);
		m_CoreController.onStuck.AddListener(OnCoreStuck);
		m_CoreController.onCharClickOver.AddListener(OnCoreCharClickOver);
		m_CoreController.onLetterRevealed.AddListener(OnLetterRevealed);
		m_CoreController.onPressedStrChanged.AddListener(OnPressedStrChanged);
		m_CoreController.CharPressedSoundAction = AudioOnCharClick;
		m_CoreController.WordRightSoundAction = AudioOnWordRight;
	}
	private void StopPlay()
	{
		m_CoreController.onLevelUp.RemoveListener(OnLevelUp);
		m_CoreController.onWordRight.RemoveListener(OnWordRight);
		m_CoreController.onStuck.RemoveListener(OnCoreStuck);
		m_CoreController.onCharClickOver.RemoveListener(OnCoreCharClickOver);
		m_CoreController.onLetterRevealed.RemoveListener(OnLetterRevealed);
		m_CoreController.onPressedStrChanged.RemoveListener(OnPressedStrChanged);
		m_CoreController.UninitLevel();
	}
	private void InitCurrLevel()
	{
		// Builds the level for the current mode. Normal reads "levels" at player.SelectedLevel and
		// asks the player whether it is a new level; Daily reads "levels_daily" at
		// CurrentDailyLevel with restart left true; Fetched converts the fetched puzzle to JSON
		// and keeps index 1.
		m_CoreController.UninitLevel();

		SimpleJSON.JSONNode _level=new JSONNode();
		bool restartLevel=true;
		int levelIndex=1;
		string _SolvedText=string.Empty;
		if(GameApp.Mode == GameMode.Normal){
			// Load from player Normal Level
			_level = levelMgr.GetLevelInfo("levels", player.SelectedLevel);
			levelIndex = player.SelectedLevel;
			restartLevel = player.IsNewLevel();
			float _mapSolved=levelMgr.SolvePercentGet(player.SelectedLevel);
			string _Solved=AY_Localization.GetText("PlayGround1");
			_Solved=string.IsNullOrEmpty(_Solved)?"{0}":_Solved;
			// A solve percent above zero is formatted with two decimals, e.g. 37.5 becomes
			// "37.50"; zero or less leaves the text empty.
			_SolvedText=_mapSolved>0?string.Format(_Solved,_mapSolved.ToString("f2")):string.Empty;
		}
		else if(GameApp.Mode == GameMode.Daily)
		{
			// Load From Daily
			_level = levelMgr.GetLevelInfo("levels_daily", levelMgr.CurrentDailyLevel);
			levelIndex = levelMgr.CurrentDailyLevel;
			_SolvedText=string.Empty;
		}
		else if(GameApp.Mode == GameMode.Fetched)
		{
			_level = player.fetchedPuzzle.ToJson();
			_SolvedText=string.Empty;
		}
		
		if(m_ReleasedShowDfltTitle)
		{
			m_TitleText.text = GetTitleDefault();
		}
		else
		{
			m_TitleText.text = null;
		}
		if(m_TitleDefault == TitleDefault.ImageTitle)
		{
			m_TitleImage.SetActive(true);
		}
		if(m_SolvedText != null) m_SolvedText.text=_SolvedText;

		// The controller must hold the level before the title updater runs and before levelInfo is
		// read below.
		m_CoreController.InitLevel(GameApp.Mode, _level, levelIndex, restartLevel);

		//Updata sub title
		if(m_TitleUpdater != null)
		{
			m_TitleUpdater.UpdateDisplay();
		}
		LevelInfo _levelInfo=m_CoreController.levelInfo; 
		int _trackLevelIndex=1;
		string levelWords=string.Empty;
		if(GameApp.Mode == GameMode.Normal)
		{
			// Load from player Normal Level
			_trackLevelIndex = levelIndex;
		}
		else if(GameApp.Mode == GameMode.Daily)
		{
			// Daily levels are tracked at 990000 plus their index, e.g. 7 gives 990007; fetched
			// puzzles use their negated base-10 ID, e.g. 1234 gives -1234.
			_trackLevelIndex = 990000 + levelIndex;
		}
		else if(GameApp.Mode == GameMode.Fetched)
		{
			_trackLevelIndex = player.fetchedPuzzleID_Base10 * -1;
		}
		// Words are joined with commas for tracking, or left empty when there are none.
		if(_levelInfo.words != null && _levelInfo.words.Length > 0){
			levelWords = string.Join(",",_levelInfo.words);
		}
		AY_GTA.TrackeventLevelBegin(_trackLevelIndex,_levelInfo.mapSize,levelWords);
		
		// Answers, hint UI and the solution button reset run two frames later.
		WaitForFramesDo(2, ()=>{
			m_CoreController.InitAnswer();
			
			HintCountUpdate();
			UpdateHintButton();

			//Set Solution icon
			SetButtonDefault();
		});

	}


	private void StartForTutorial()
	{
		// In solution mode simulated play always starts. Otherwise the tutorial runs only in
		// Normal mode, on a listed level, and after FirstHTP is recorded true in eventrecorder.
		if(m_CoreController.inSolution)
		{
			m_CoreController.StartSimulatePlay(true);
		}
		else
		{
			if (GameApp.Mode == GameMode.Normal && tutorialLevels.IndexOf(m_CoreController.level) > -1 && AY_Data.GetBool("eventrecorder", "FirstHTP",false))
			{
				if(m_TutorialBarText!=null)
				{
					LevelInfo _levelInfo=m_CoreController.levelInfo;
					string wordsStr=string.Empty;
					// Joins the original words with spaces and then trims the trailing one, e.g.
					// "CAT DOG " becomes "CAT DOG"; this needs at least one word, because
					// Substring would throw on an empty string.
					for(int i=0;i<_levelInfo.wordsOrig.Length;i++){
						wordsStr+=_levelInfo.wordsOrig[i]+ " ";
					}
					wordsStr=wordsStr.Substring(0,wordsStr.Length-1);
					m_TutorialBarText.text=string.Format(AY_Localization.GetText("TutorialBar"),wordsStr);
				}

				SetTutorialPosition();

				// From here on the hint button has no entry in BtnActions, and the count text is
				// blanked while the tutorial runs.
				BtnActions.Remove("btn_Hint");
				m_HintCountText.text = string.Empty;
				m_TutorialPrompt.Open();
				m_CoreController.StartSimulatePlay(true);
			}
		}
	}
	private void SetTutorialPosition()
	{
		var _FristAnswerAnchorPosition = m_CoreController.FristAnswerAnchorPosition();
		// Places the tutorial prompt at x 0 and at the first answer's anchored y.
		m_TutorialPrompt.GetComponent<RectTransform>().anchoredPosition=new Vector2(0,_FristAnswerAnchorPosition.y);
	}
	private string GetTitleDefault()
	{
		// Normal mode: Trace parses the level JSON again to read its trace; PackSpecTitle and
		// PackTitle build "<pack title> - <sub level>", e.g. "Forest - 3". Daily uses the trace or
		// the localized DailyExercise text, and Fetched always uses FindPuzzle1 whatever the
		// setting.
		string _ret = string.Empty;
		if(GameApp.Mode == GameMode.Normal)
		{
			if(m_TitleDefault == TitleDefault.Trace){
				LevelInfo _levelInfo=new LevelInfo();
				_levelInfo.FromJson(levelMgr.GetLevelInfo("levels",player.SelectedLevel));
				_ret=_levelInfo.trace;
			}else if(m_TitleDefault == TitleDefault.PackSpecTitle){
				_ret = levelMgr.GetSpecialMainLevelTitle(m_SpecTitleTag,player.SelectedMainLevel) + " - " + player.SelectedSubLevel;
			}else if(m_TitleDefault == TitleDefault.ImageTitle)
			{
				_ret = string.Empty;
			}else
				_ret = levelMgr.GetMainLevelTitle(player.SelectedMainLevel) + " - " + player.SelectedSubLevel;
		}
		else if(GameApp.Mode == GameMode.Daily)
		{
			if(m_TitleDefault == TitleDefault.Trace){
				LevelInfo _levelInfo=new LevelInfo();
				_levelInfo.FromJson(levelMgr.GetLevelInfo("levels_daily",levelMgr.CurrentDailyLevel));
				_ret=_levelInfo.trace;
			}
			else if(m_TitleDefault == TitleDefault.ImageTitle)
			{
				_ret = string.Empty;
			}
			else
				_ret = AY_Localization.GetText("DailyExercise");
		}
		else if(GameApp.Mode == GameMode.Fetched)
		{
			_ret = AY_Localization.GetText("FindPuzzle1");
		}

		return _ret;
	}

	private void OnPressedStrChanged()
	{
		string _text = m_CoreController.pressedString;
		// An empty pressed string restores the default title and the image.
		if(string.IsNullOrEmpty(_text))
		{
			if(m_TitleImage != null)
				m_TitleImage.SetActive(true);
			if(m_ReleasedShowDfltTitle)
			{
				m_TitleText.text = GetTitleDefault();
			}else{
				m_TitleText.text =string.Empty;
			}
		}
		else
		{
			if(m_TitleImage != null)
				m_TitleImage.SetActive(false);

			int maxLength = 14;
			int headLength = 6;
			// Text longer than 14 characters is cut to its first 6, then "...", then its last 7
			// (14-1-6), giving 16 characters; e.g. a 20-character string keeps characters 0-5 and
			// 13-19.
			if(_text.Length > maxLength)
			{
				m_TitleText.text =  _text.Substring(0, headLength) + "..." + _text.Substring(_text.Length - (maxLength - 1 - headLength));
			}else
			{
				m_TitleText.text = _text;
			}
		}
		if (m_TitleAnim != null)
		{
			m_TitleAnim.AnimWithSize();
		}
	}

	private void AudioOnCharClick(int index)
	{
		// Cycles through the sound variants, e.g. with a count of 3, index 0 plays "OnClickCB/1"
		// and index 4 plays "OnClickCB/2".
		AY_AudioMgr.PlaySoundByUnity("OnClickCB/"+ ((index%m_CharClickAudioCount)+1));
	}
	private void AudioOnWordRight(int index, bool ifLast = false)
	{
		// The last word always plays the highest variant; otherwise the index counts from 1, e.g.
		// index 1 plays 1 and index 4 with a count of 3 plays 1 again.
		if(ifLast)
		{
			AY_AudioMgr.PlaySound("OnCBToHP/"+ m_WordRightAudioCount);
		}
		else
		{
			AY_AudioMgr.PlaySound("OnCBToHP/"+ (((index-1)%m_WordRightAudioCount)+1));
		}
	}


	private bool IsFetchedWinState()
	{
		// A win state exists while its dialog reference is set; HandleLevelUp sets it and the
		// close callbacks clear it.
		return winFetchedView != null;
	}

	private bool IsDailyWinState()
	{
		return winDailyView != null;
	}

	private bool IsWinState()
	{
		return winView != null;
	}

	/// <summary>
	/// Dialogs opened by HandleLevelUp for the Normal, Daily and Fetched modes; winInfo is the
	/// player's result shared with them.
	/// </summary>
	private AY_DialogView winView;
	private AY_DialogView winDailyView;
	private AY_DialogView winFetchedView;
	private Player.LevelWinInfo winInfo;

	private void HandleWinViewClose()
	{
		// Test flags force the finish or main-level screens and are reset after use. Otherwise the
		// next level, already loaded by the begin-close handler, replays its enter animation on
		// this screen.
		if (winInfo.IsAllLevelFinished || player._win_all_panel_test)
		{
			viewManager.GotoScreen("FinishGameScreen", GetEffectParam("FinishGameScreen", viewName, 1, SCREEN_FORWARD), winInfo);
			player._win_all_panel_test = false;
		}
		else if ( (winInfo.IsNewLevel && winInfo.IsMainLevelFinished) || player._win_main_panel_test)
		{
			viewManager.GotoScreen("WinMainLevelScreen", GetEffectParam("WinMainLevelScreen", viewName, 1, SCREEN_FORWARD), winInfo);
			player._win_main_panel_test = false;
		}
		else
		{
			UpdateAdBannerByEnter();
			m_CoreController.InitCharacters();
			WaitForFramesDo(2, () => {
				m_CoreController.PlayCharEnterAnim(()=>{
					StartForTutorial();
					CheckConditionEvents();
				});
			});

		}
	}

	private void SetButtonDefault()
	{
		m_SolutionButton.GetComponent<UnityEngine.UI.Image>().sprite = m_SolutionSprites[0];
		m_SolutionButton.GetComponent<AY_Button>().interactable = true;
	}

	/// <summary>
	/// Cancels the dialog's own close, so this screen picks the close effect. When play continues
	/// here, the next level loads under the dialog, the close waits, and HandleWinViewClose runs 8
	/// frames after onClose. When another screen follows and m_CloseWinviewOnExit is false,
	/// HandleWinViewClose runs at once with the dialog left open.
	/// </summary>
	private void OnWinViewBeginClose(int detail)
	{
		winView.onBeginClose.RemoveListener(OnWinViewBeginClose);

		winView.CancelClose();
		
		UnityEngine.Events.UnityAction<int> onWinViewClose = null;
		onWinViewClose = (int d) => {
			winView.onClose.RemoveListener(onWinViewClose);
			winView = null;
			WaitForFramesDo(8, HandleWinViewClose);
		};
		System.Collections.Hashtable param;
		bool bwaiting = true;
		if(winInfo.IsAllLevelFinished || player._win_all_panel_test)
		{
			param = GetEffectParam(viewName, "WinSubLevelDialog", 2, SUB_VIEW_CLOSE);
			bwaiting = false;
		}
		else if ((winInfo.IsNewLevel && winInfo.IsMainLevelFinished) || player._win_main_panel_test)
		{
			param = GetEffectParam(viewName, "WinSubLevelDialog", 1, SUB_VIEW_CLOSE);
			bwaiting = false;
		}
		else
		{
			InitCurrLevel();
			UpdateAdBannerByExit();
			FitAdBanner(false);
			param = GetEffectParam(viewName, "WinSubLevelDialog", SUB_VIEW_CLOSE);
		}
		if (bwaiting || m_CloseWinviewOnExit)
		{
			winView.onClose.AddListener(onWinViewClose);
			CloseView(winView, bwaiting, param);
		}
		else
		{
			HandleWinViewClose();
		}
	}
	private void OnDailyWinBeginClose(int detail)
	{
		winDailyView.onBeginClose.RemoveListener(OnDailyWinBeginClose);

		UnityEngine.Events.UnityAction<int> winDailyViewClose = null;

		winDailyView.CancelClose();

		// Any detail other than 1 tracks the level end and goes to HomeScreen. Detail 1 loads the
		// next daily level here and continues through HandleWinViewClose.
		if(detail != 1)
		{
			winDailyViewClose = (int d) => {
				winDailyView.onClose.RemoveListener(winDailyViewClose);

				TrackLevelEnd();

				viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, 1, SCREEN_BACK), null);

				winDailyView = null;

			};
			if(m_CloseWinviewOnExit)
			{
				winDailyView.onClose.AddListener(winDailyViewClose);
				CloseView(winDailyView, true, GetEffectParam(viewName, "FinishDailyDialog", 1, SUB_VIEW_CLOSE));
			}
			else
			{
				winDailyViewClose(winDailyView.closeDetail);
			}
		}
		else
		{
			winDailyViewClose = (int d) => {
				winDailyView.onClose.RemoveListener(winDailyViewClose);

				GetEffectParam("PlayGroundScreen", null, 0, SCREEN_BACK);

				winDailyView = null;
				
				WaitForFramesDo(8, HandleWinViewClose);

			};
			if(m_CloseWinviewOnExit)
			{
				winDailyView.onClose.AddListener(winDailyViewClose);
				CloseView(winDailyView, true, GetEffectParam(viewName, "FinishDailyDialog", 0, SUB_VIEW_CLOSE));
			}
			else
			{
				winDailyViewClose(winDailyView.closeDetail);
			}
			InitCurrLevel();
			UpdateAdBannerByExit();
			FitAdBanner(false);
		}
	}
	private void OnFetchedWinBeginClose(int detail)
	{
		winFetchedView.onBeginClose.RemoveListener(OnFetchedWinBeginClose);
		
		UnityEngine.Events.UnityAction<int> winFetchedViewClose = null;
		winFetchedViewClose = (int d) => {
			winFetchedView.onClose.RemoveListener(winFetchedViewClose);
			
			TrackLevelEnd();

			// Uses the detail given at begin-close rather than the close detail d: 1 goes to
			// CreatePuzzleScreen, any other value to HomeScreen.
			if(detail == 1)
			{	//Create
				viewManager.GotoScreen("CreatePuzzleScreen", GetEffectParam("CreatePuzzleScreen", viewName, 1, SCREEN_FORWARD), null);
			}
			else
			{	//Back
				viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, 1, SCREEN_BACK), null);
			}

			winFetchedView = null;
		};
		if(m_CloseWinviewOnExit)
		{
			winFetchedView.onClose.AddListener(winFetchedViewClose);
			CloseView(winFetchedView, true, GetEffectParam(viewName, "FinishCreatePuzzleDialog", 1, SUB_VIEW_CLOSE));
		}
		else
		{
			winFetchedViewClose(winFetchedView.closeDetail);
		}
	}
	private void TrackLevelEnd()
	{
		// Normal mode sends the main level and the selected level; Daily and Fetched send the map
		// size and 0.
		if(m_CoreController.gameMode == GameMode.Normal)
		{
			AY_GTA.TrackeventLevelEnd(2,player.SelectedMainLevel,m_CoreController.TryPressCount,player.SelectedLevel);// Using total_level
		}
		else if(m_CoreController.gameMode == GameMode.Daily)
		{
			AY_GTA.TrackeventLevelEnd(2,m_CoreController.levelInfo.mapSize,m_CoreController.TryPressCount,0);// Leave total_level using 0 in daily mode now.
		}
		else if(m_CoreController.gameMode == GameMode.Fetched)
		{
			AY_GTA.TrackeventLevelEnd(2,m_CoreController.levelInfo.mapSize,m_CoreController.TryPressCount,0);
		}
	}

	private void HandleLevelUp()
	{
		// Records the win with the player, opens that mode's dialog with the win info and
		// registers its begin-close handler.
		if(m_CoreController.gameMode == GameMode.Normal)
		{
			winInfo = player.HandleNormalLevelUp(m_CoreController.TryPressCount, 4f);
			winView = AddView(AY_ViewType.Dialog, "WinSubLevelDialog", GetEffectParam("WinSubLevelDialog", viewName, SUB_VIEW_OPEN), winInfo) as AY_DialogView;
			winView.SetIgnoreParentInteractable(true);
			winView.onBeginClose.AddListener(OnWinViewBeginClose);
		}
		else if(m_CoreController.gameMode == GameMode.Daily)
		{
			winInfo = player.HandleDailyLevelWin(m_CoreController.level, m_CoreController.levelInfo.mapSize, m_CoreController.TryPressCount);
			winDailyView = AddView(AY_ViewType.Dialog, "FinishDailyDialog", GetEffectParam("FinishDailyDialog", viewName, SUB_VIEW_OPEN), winInfo) as AY_DialogView;
			winDailyView.SetIgnoreParentInteractable(true);
			winDailyView.onBeginClose.AddListener(OnDailyWinBeginClose);
		}
		else if(m_CoreController.gameMode == GameMode.Fetched)
		{
			winInfo = player.HandleFetchedLevelWin(m_CoreController.levelInfo.mapSize, m_CoreController.TryPressCount);
			winFetchedView = AddView(AY_ViewType.Dialog, "FinishCreatePuzzleDialog", GetEffectParam("FinishCreatePuzzleDialog", viewName, SUB_VIEW_OPEN), winInfo) as AY_DialogView;
			winFetchedView.SetIgnoreParentInteractable(true);
			winFetchedView.onBeginClose.AddListener(OnFetchedWinBeginClose);
		}
	}

	private void OnLevelUp()
	{
		// Controller input is blocked at once, and the win is handled two frames later.
		m_CoreController.interactable = false;
		WaitForFramesDo(2, HandleLevelUp);
	}

	private void HandleBack()
	{
		TrackLevelEnd();
		// Normal mode goes back to SubLevelScreen, Daily to HomeScreen, and Fetched uses
		// GotoScreenBack to HomeScreen.
		if(m_CoreController.gameMode == GameMode.Normal)
		{
			viewManager.GotoScreen("SubLevelScreen", GetEffectParam("SubLevelScreen", viewName, SCREEN_BACK), null);
		}
		else if(m_CoreController.gameMode == GameMode.Daily)
		{
			viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, SCREEN_BACK), null);
		}
		else if(m_CoreController.gameMode == GameMode.Fetched)
		{
			viewManager.GotoScreenBack("HomeScreen", GetEffectParam("HomeScreen", viewName, SCREEN_BACK));
		}
	}

	private void BtnBack()
	{
		bool handled = false;
		// The order is: an open normal win dialog, which is flagged as closing so a repeat press
		// is ignored, then the daily and fetched dialogs with detail 0, then leaving gameplay when
		// the controller is interactable and the level is unfinished. The sound plays only when
		// one of these cases applied.
		if(IsWinState() && winView.interactable && !winView.closing)
		{
			winView.closing = true;
			winView.onBeginClose.Invoke(1);
			handled = true;
		}
		else if(IsDailyWinState() && winDailyView.interactable)
		{
			winDailyView.onBeginClose.Invoke(0);
			handled = true;
		}
		else if(IsFetchedWinState() && winFetchedView.interactable)
		{
			winFetchedView.onBeginClose.Invoke(0);
			handled = true;
		}
		else if(m_CoreController.interactable && !m_CoreController.IsAllAnswerRight())
		{
			handled = true;
			HandleBack();
		}
		if(handled)
		{
			AY_AudioMgr.PlaySound(btnClickAudio);
		}
	}

	private bool EventNotificationRequestPop()
	{
		// True only when IsLocalRegistered returns zero or less.
		if(AY_Notification.IsLocalRegistered() > 0)
		{
			return false;
		}
		return true;
	}
	public bool EventFirstHTP()
	{
		AY_GTA.TrackeventTutorialView("howtoplay","autohowtoplay");
		viewManager.PopupDialogByDef("HowToPlayDialog", null);

		// On Normal tutorial levels, the tutorial starts again once the how-to-play dialog closes;
		// the method always returns true.
		if(GameApp.Mode == GameMode.Normal && tutorialLevels.IndexOf(m_CoreController.level) > -1)
		{
			AY_DialogView _htpView = viewManager.GetDialog("HowToPlayDialog");
			UnityEngine.Events.UnityAction<int> OnHTPDlgClose= null;
			OnHTPDlgClose = (int detail)=>{
				_htpView.onClose.RemoveListener(OnHTPDlgClose);
				StartForTutorial();
			};
			_htpView.onClose.AddListener(OnHTPDlgClose);
		}
		return true;
	}
	private bool EventSwipeMention()
	{
		AY_GTA.TrackeventTutorialView("howtoswipe","autoswipe");
		viewManager.PopupDialogByDef("SwipeDialog",null);
		return true;
	}
	private bool EventSizeMention()
	{
		// A level_size_prompt of e.g. "2-3" gives the pack width before and after; with fewer than
		// two parts, 2 and 3 are used. The dialog shows on a new level when the previous level's
		// pack width is the first number and the selected level's is the second. Pack numbers
		// count from 1, hence packs[levelPack-1].
		if(player.TopLevel > 1)
		{
			string levelSize = AY_Data.GetString("gameparams", "level_size_prompt",ParamsUtils.GetDefault<string>("level_size_prompt"));
			string[] sizes = levelSize.Split(
				new char[]{'-'}
				,System.StringSplitOptions.RemoveEmptyEntries
			);
			int beforeLevelSize = 2;
			int afterLevelSize = 3;
			if(sizes.Length >= 2)
			{
				int.TryParse(sizes[0], out beforeLevelSize);
				int.TryParse(sizes[1], out afterLevelSize);
			}
			int levelPack = levelMgr.ConvertToPack(player.SelectedLevel);
			int nextSize = (int)levelMgr.packs[levelPack-1].size.x;
			levelPack = levelMgr.ConvertToPack(player.SelectedLevel-1);
			int currentSize = (int)levelMgr.packs[levelPack-1].size.x;

			if(m_CoreController.isNewLevel && currentSize == beforeLevelSize && nextSize == afterLevelSize)
			{
				viewManager.PopupDialogByDef("SizeMentionDialog",null);
				return true;
			}
		}
		return false;
	}
	private bool EventStuckMention()
	{
		AY_GTA.TrackeventTutorialView("tipstoreset","getstuck");
		if(m_StuckPrompt != null)
		{
			m_StuckPrompt.Open();
		}
		else
		{
			AY_ViewManager.ShowMessage("Stuck", AY_Localization.GetText("StuckBar"), null);
		}
		return true;
	}

	IEnumerator DestroyParticleOnComplete(ParticleSystem particle)
	{
		// Waits for the particle's duration, then stops it and destroys its object.
		yield return new WaitForSeconds(particle.duration);
		particle.Stop();
		DestroyObject(particle.gameObject);
	}

	private Vector2 GetLetterCenter(RectTransform trans)
	{
		// Returns half the world-space width and height spanned by corners 0, 1 and 2.
		Vector3[] worldCorners = new Vector3[4];
		trans.GetWorldCorners(worldCorners);
		float minx = Mathf.Min(worldCorners[0].x, worldCorners[2].x);
		float maxx = Mathf.Max(worldCorners[0].x, worldCorners[2].x);
		float miny = Mathf.Min(worldCorners[0].y, worldCorners[1].y);
		float maxy = Mathf.Max(worldCorners[0].y, worldCorners[1].y);

		return new Vector2((maxx-minx)/2.0f,(maxy-miny)/2.0f);
	}

	IEnumerator HandleLetterRevealed(int wordIdx, int letterIdx)
	{
		// Waits two frames, spawns the particle at the revealed box with z -1, closes the tutorial
		// prompt and re-enables the input that OnLetterRevealed disabled.
		yield return null;
		yield return null;
		if(m_RevealLetterParticle != null)
		{
			List<AnswerBox> abs = m_CoreController.GetAnswerBoxes(wordIdx);
			GameObject go = Instantiate(m_RevealLetterParticle) as GameObject;
			go.transform.SetParent(transform);
			go.transform.position = new Vector3(abs[letterIdx].transform.position.x, abs[letterIdx].transform.position.y, -1);
			go.transform.localScale = Vector3.one;
			ParticleSystem particle = go.GetComponent<ParticleSystem>();
			StartCoroutine(DestroyParticleOnComplete(particle));
		}
		if(m_TutorialPrompt != null)
		{
			m_TutorialPrompt.Close();
		}
		m_CoreController.interactable = true;
	}

	private void OnLetterRevealed(int wordIdx, int letterIdx)
	{
		m_CoreController.interactable = false;
		StartCoroutine(HandleLetterRevealed(wordIdx, letterIdx));
	}

	protected override void OnAdBannerHide() {
		FitAdBanner(false);
		// The answer layout is rebuilt only after InitAnswer has run.
		if(m_CoreController.answerInited){
			m_CoreController.RebuildAnswerLayout();
		}
	}

	protected override void OnAdBannerShow() {
		FitAdBanner(false);
	}

	public override float GetAdBannerMaxHeight () {
		// Free height is the canvas height minus the reserved height minus the answer block. The
		// block is lines × (answer height + spacing) minus one spacing; e.g. on a 1920 canvas with
		// 1400 reserved and 3 lines of 100 with 20 spacing, the block is 340 and the result is
		// 180. Layout params are indexed by mapSize-1.
		var _CntHeightOutAnswer =m_CntHeightOutAnswer;
		CoreController.LayoutParam[] _layoutParams = m_CoreController.layoutParams;
		int _mapSize = m_CoreController.levelInfo.mapSize;
		float _aswHeight = _layoutParams[_mapSize - 1].answerSize.y;
		float _spaceY=_layoutParams[_mapSize - 1].spacing.y;
		var _AnswerHeight = (_spaceY+_aswHeight) * m_CoreController.CalcAnswerLineCount()- _spaceY;
		var _canvasRoot = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>();

		float _currCanvasHeight = _canvasRoot.rect.height;
		float _allMaxHeight = _currCanvasHeight -_CntHeightOutAnswer -_AnswerHeight;
		return _allMaxHeight;
	}

	private void UpdateAdBannerByEnter()
	{
		// Shows the banner on entry only in show mode and only when it fits the free height.
		if(this.GetAdBannerMode() == ADBannerMode.show && this.GetAdBannerMaxHeight() >= AY_AdsUtils.GetADBannerHeight())
		{
			AY_AdsUtils.ShowADBanner("default");
		}
	}

	private void UpdateAdBannerByExit()
	{
		// Hides the banner in hide mode, or when it no longer fits the free height.
		if(this.GetAdBannerMode() == ADBannerMode.hide || this.GetAdBannerMaxHeight() < AY_AdsUtils.GetADBannerHeight())
		{
			AY_AdsUtils.HideADBanner();
		}
	}

	#endregion // Private Methods

}
