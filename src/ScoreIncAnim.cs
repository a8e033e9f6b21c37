/*
 * Counts up the score on the won-level dialog. When asked to play "increase" on a new level, it
 * tweens a value from 0 to 1 over one second. Each step is mapped onto scoreFrom..scoreTo in the
 * score text of the parent WinSubLevelDialog.
 */
using UnityEngine;
using SYVORIX;

public class ScoreIncAnim : MonoBehaviour, SYVORIX.UIFrame.IAY_AnimClip
{
	WinSubLevelDialog _winDlg;
	WinSubLevelDialog winDlg{
		get {
			if (_winDlg == null) {
				_winDlg = GetComponentInParent<WinSubLevelDialog>();
			}
			return _winDlg;
		}
	}

	void OnScoreIncUpdate(float value)
	{
		// From 100 to 300, a value of 0.5 gives 200. The cast truncates toward zero.
		int score = winDlg.scoreFrom + (int)((winDlg.scoreTo - winDlg.scoreFrom) * value);
		winDlg.scoreText.text = winDlg.scoreFormat + score ;
	}

	#region IAY_AnimClip implementation

	public void Play (string animName)
	{
		if (animName == "increase" && winDlg.winInfo.IsNewLevel) {
			AY_Tween.ValueTo (gameObject, AY_Tween.Hash (
				"time", 1,
				"from", 0f,
				"to", 1f,
				"easetype", AY_Tween.EaseType.easeInCubic,
				"onupdate", "OnScoreIncUpdate"
			));
		}
	}

	#endregion
}
