/*
 * Shows the result screen after a daily puzzle is finished: a random grade line, plus either a
 * countdown to the next daily puzzle or a button to start it. OnInit splits one localized entry
 * into grade lines, and OnLoad stores the win info and the remaining time. FixedUpdate then swaps
 * between the countdown and the new-puzzle button. It shares dailySurplusTime with
 * OnApplicationFocus, and either of them re-reads that value from GameUtils.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class FinishDailyDialog : AY_DialogView
{
	[SerializeField] private Text m_GradeText;
	[SerializeField] private Text m_PromptText;
	[SerializeField] private Text m_TimeText;

	 [SerializeField] private GameObject m_NewDailyButton;
    [SerializeField] private GameObject m_HomeButton;
    [SerializeField] private string m_EnterBeginAudio = "AfterMain";

    private string[] Titles;
	private string timeShow;
	private Player.LevelWinInfo winInfo;
	/// <summary>
	/// Seconds left until the next daily puzzle. It is -1 until OnLoad reads it, and FixedUpdate
	/// sets it to 0 once a daily level is available.
	/// </summary>
	private float dailySurplusTime = -1;

	public override void OnInit()
	{
		base.OnInit();
		AY_ViewUtil.TransformFullParent(rectTransform);

		// Grade lines are kept in one localized entry separated by '>'. An entry with no '>' gives
		// a one-element array.
		Titles = AY_Localization.GetText("DailyFinished1").Split('>');
	}

	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		winInfo = args as Player.LevelWinInfo;

		dailySurplusTime = GameUtils.DailySurplusTime();
		UpdateView();
	}

	public override void OnEnterBegin()
	{
		base.OnEnterBegin();
		if (!string.IsNullOrEmpty(m_EnterBeginAudio)) {
            // The sound plays only when the dialog sits under an object named PlayGroundScreen.
            if (transform.parent.gameObject.name.Equals("PlayGroundScreen")) {
                AY_AudioMgr.PlaySound(m_EnterBeginAudio);
            }
        }
    }

	protected override void InitButton()
	{
		BtnActions.Add("btn_AfterFinishDaily", HomeButtonClick);
  	    BtnActions.Add("btn_NewDaily", NewDailyClick);
  	    base.InitButton();
	}

	private void HomeButtonClick()
    {
		NormalClose();
        m_HomeButton.GetComponent<AY_Button>().interactable = false;
	}

    private void NewDailyClick()
    {
		// Sets closeDetail to 1 before closing, which HomeButtonClick does not do.
		closeDetail = 1;
		NormalClose();
        m_NewDailyButton.GetComponent<AY_Button>().interactable = false;
	}

	private void UpdateView()
	{

		if (m_GradeText != null) {
			// Random.Range with int bounds excludes the upper bound, so any index from 0 to
			// Titles.Length - 1 can be picked.
			m_GradeText.text = Titles[Random.Range(0, Titles.Length)];
		}
		int rewardConst = AY_Data.GetInt("appparams", "dp_reward_hint", ParamsUtils.GetDefault<int>("dp_reward_hint"));
  	}

	private void FixedUpdate()
	{
		if (GameApp.levelMgr.IsEffectiveDailyLevel)
		{
			// The activeSelf check makes this switch happen once, because the timer text is hidden
			// here and later steps skip the block.
			if (m_TimeText.gameObject.activeSelf) {
				dailySurplusTime = 0;
				m_PromptText.text = AY_Localization.GetText("DailyFinished2B");
				m_TimeText.gameObject.SetActive(false);
                m_NewDailyButton.SetActive(true);
			}

		}
		else
		{
			if (dailySurplusTime > 0) {
				if (!m_TimeText.gameObject.activeSelf) {
					m_TimeText.gameObject.SetActive(true);
					m_NewDailyButton.SetActive(false);
				}
				// Counts down by the frame delta. When the value reaches 0 or below, the else
				// branch re-reads the real remaining time.
				dailySurplusTime -= Time.deltaTime;
				timeShow = getTime(dailySurplusTime);
				m_TimeText.text = AY_Localization.GetText("DailyFinished3_Time") + timeShow;
				m_PromptText.text = AY_Localization.GetText("DailyFinished2A");
			} else {
				dailySurplusTime = GameUtils.DailySurplusTime();
			}
		}

	}

	private string getTime(float time){
		// Negative input shows zeros, and hours wrap at 24. For example, 3725.4 seconds gives
		// hours 1, minutes 2 and seconds 5, so the result is 01:02:05.
		if (time<0) {
			return "00:00:00";
		}
	    string timeShow=string.Empty;

	    int hours = Mathf.FloorToInt(time / 3600 % 24);

	    // A quotient of 1 or more means two digits. Single digits get a leading 0.
	    if (hours/10>=1) {
	        timeShow+=string.Empty+hours;
	    }else{
	        timeShow+="0"+hours;
	    }

	    int minutes = Mathf.FloorToInt(time / 60 % 60);

	    if (minutes/10>=1) {
	        timeShow+=":"+minutes;
	    }else{
	        timeShow+=":0"+minutes;
	    }

	    int seconds = Mathf.FloorToInt(time % 60);

	    if (seconds/10>=1) {
	        timeShow+=":"+seconds;
	    }else{
	        timeShow+=":0"+seconds;
	    }
	    return timeShow;
	}

	private void OnApplicationFocus(bool isFocus)
	{
		if (isFocus)
		{
			// Re-reads the remaining time when focus returns, so the countdown lines up again
			// after time spent out of focus.
			dailySurplusTime = GameUtils.DailySurplusTime();
		}
	}
}
