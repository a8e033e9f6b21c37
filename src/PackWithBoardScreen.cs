/*
 * Lists board sizes as grid items, and each item carries the data for its own packs. OnLoad starts
 * a coroutine that waits three frames before building the list. A counter runs across all sizes to
 * give each pack a global 1-based number, which is used for its icon, lock state and progress.
 * Scrolling is left on for two frames after ScrollTo and then turned off until OnEnterEnd turns it
 * back on with item animations. OnPackItemClick maps the size and pack indices back to the global
 * pack number.
 */
using RalbeVex.Public;
using SYVORIX;
using SYVORIX.UIFrame;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class PackWithBoardScreen : AY_ScreenView
{
	LevelMgr levelMgr { get { return GameApp.levelMgr; } }
	Player player { get { return GameApp.player; } }

	[SerializeField] AY_GridView m_GridView;

	Sprite[] packIcons;

	public override void OnInit()
	{
		base.OnInit();
		packIcons = Resources.LoadAll<Sprite>("GameSprite/LevelIcon/");
		m_GridView.Init();
	}

	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		StartCoroutine(InitGridView(3));
	}

	public override void OnEnterEnd ()
	{
		m_GridView.autoItemEnterAnim = true;
		m_GridView.scrollEnabled = true;
		base.OnEnterEnd ();
	}

	IEnumerator InitGridView(int frameCount){
		while(frameCount-- > 0){
			yield return null;
		}
		m_GridView.autoItemEnterAnim = false;
		PackSizeInfo[] packSizes = levelMgr.packSizes;
		// sizeUnlocked is a count of unlocked sizes, so the test i < sizeUnlocked below and the
		// scroll target sizeUnlocked-1 both treat it as exclusive.
		int sizeUnlocked = levelMgr.GetPackSizeUnlocked (player.TopLevel);
		int packUnlocked = levelMgr.GetPackUnlocked (player.TopLevel);
		int pack = 0;

		for(int i = 0; i < packSizes.Length; i++)
		{
			PackSizeInfo item = packSizes[i];
			string formatTitle = AY_Localization.GetText ("PackBoardItemTitle");
			string title = string.Format (formatTitle, item.value.x, item.value.y);
			List<Hashtable> packDataList = new List<Hashtable> ();
			foreach (var p in item.packs) {
				// The counter is not reset for each size. For example, with sizes of 2 and 3
				// packs, the first pack of the second size becomes pack 3 and uses icon index 2.
				pack ++;

				Hashtable packData = new Hashtable ();
				packData ["packInfo"] = p;
				// The icon folder must hold at least one sprite per pack across all sizes, because
				// this index is not bounds-checked.
				packData ["icon"] = packIcons [pack-1];
				packData ["interactable"] = pack <= packUnlocked;
				packData ["process"] = levelMgr.GetPackProcess(pack, player.TopLevel);
				packDataList.Add (packData);
			}
			m_GridView.AddItem (title, null, null, i < sizeUnlocked, packDataList.ToArray ());
		}
		m_GridView.AddItem ("COMING SOON", null, null, true);
		m_GridView.ScrollTo (sizeUnlocked-1);
		// Two frames pass so the scroll can take effect before scrolling is disabled.
		yield return null;
		yield return null;
		m_GridView.scrollEnabled = false;
	}

	public void OnPackItemClick(int sizeIdx, int packIdx)
	{
		AY_AudioMgr.PlaySound ("OnButtonClick");
		var pi = levelMgr.packSizes [sizeIdx].packs [packIdx];
		// Stored one higher than GetPackIndex returns, which matches the 1-based pack numbering
		// that SubLevelScreen receives from MainLevelScreen.
		player.SelectedMainLevel = levelMgr.GetPackIndex (pi)+1;
		viewManager.GotoScreen ("SubLevelScreen", GetEffectParam ("SubLevelScreen", viewName, SCREEN_FORWARD));
	}

	protected override void InitButton()
	{
		BtnActions.Add("btn_Home", BtnHome);
		BtnActions.Add("btn_AndroidBack", BtnHome);
		base.InitButton();
	}

	void BtnHome()
	{
		viewManager.GotoScreen("HomeScreen", GetEffectParam("HomeScreen", viewName, SCREEN_BACK));
	}
}
