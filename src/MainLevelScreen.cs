/*
 * Lists level packs in a grid. Each pack item shows the board size, a second value chosen by
 * m_DescContent, an icon, a lock state and a progress text, and an optional "coming soon" item
 * comes last. When the entry animation is on, OnLoad hides the grid and disables input.
 * OnEnterBegin starts a coroutine that waits, reveals the items with their animation and enables
 * input again. OnEnterEnd turns on automatic item animations for later additions. Clicking a pack
 * stores its 1-based number and opens SubLevelScreen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class MainLevelScreen : AY_ScreenView 
{
	LevelMgr levelMgr { get { return GameApp.levelMgr; } }
	Player player { get { return GameApp.player; } }

	[SerializeField] AY_GridView m_GridView;

	public enum DescContent { SizeAndScore, SizeAndCount }

	[SerializeField] DescContent m_DescContent;

	Sprite[] Icons;

	[SerializeField] bool m_PlayItemsAnimOnEnter = true;

	[SerializeField] float m_ItemsAnimDelay = 0.3f;

	[SerializeField] bool m_HasComingSoon = true;

	public override void OnInit()
	{
		base.OnInit();
		m_GridView.Init();
		Icons = Resources.LoadAll<Sprite>("GameSprite/LevelIcon/");
	}

	public override void OnLoad(object args)
	{
		base.OnLoad(args);

		m_GridView.autoItemEnterAnim = false;
		if (m_PlayItemsAnimOnEnter) {
			// The grid stays invisible and input stays off until PlayItemsAnim runs after
			// m_ItemsAnimDelay.
			m_GridView.alpha = 0;
			SetDisable();
		}
		InitGridView();
	}

	public override void OnUnload()
	{
		base.OnUnload();
		// InitGridView adds this listener on every load, so removing it here prevents duplicate
		// click handlers.
		m_GridView.onItemPointerClick.RemoveListener(OnGridItemClick);
	}

	public override void OnEnterBegin()
	{
		base.OnEnterBegin();
		if (m_PlayItemsAnimOnEnter) {
			StartCoroutine (PlayItemsAnim ());
		}
	}

	public override void OnEnterEnd()
	{
		m_GridView.autoItemEnterAnim = true;
		base.OnEnterEnd();
	}

	IEnumerator PlayItemsAnim(){
		yield return new WaitForSeconds (m_ItemsAnimDelay);

		m_GridView.alpha = 1;
		m_GridView.PlayItemsEnterAnim ();
		SetEnable ();
	}

	void InitGridView()
	{
		PackInfo[] packs = GameApp.levelMgr.packs;
		for (int i = 0; i < packs.Length; i++) {
			int packIndex = i + 1;
			string descFormat = AY_Localization.GetText ("MainLevelItemDesc");
			string desc;
			if (m_DescContent == DescContent.SizeAndCount) {
				desc = string.Format (descFormat, packs [i].size.x, packs [i].size.y, packs [i].levelCount);
			} else {
				desc = string.Format (descFormat, packs [i].size.x, packs [i].size.y, packs [i].score);
			}
			Hashtable textMapData = new Hashtable ();
			textMapData ["pack"] = packs [i];
			// Progress state 2 means complete, 1 means current and 0 means not started. When the
			// player has passed the last level, the final pack shows as complete. Otherwise, with
			// TopMainLevel 3, packs 1 and 2 show full counts, pack 3 shows TopSubLevel/levelCount,
			// and pack 4 onward shows 0/levelCount.
			if (packIndex >= levelMgr.packCount && player.TopLevel > levelMgr.levelCount) {
				textMapData ["progressState"] = 2;
				textMapData ["progress"] = packs [i].levelCount + "/" + packs [i].levelCount;
			} else if (packIndex < player.TopMainLevel) {
				textMapData ["progressState"] = 2;
				textMapData ["progress"] = packs [i].levelCount + "/" + packs [i].levelCount;
			} else if (packIndex > player.TopMainLevel) {
				textMapData ["progressState"] = 0;
				textMapData ["progress"] = "0"+"/"+packs [i].levelCount;
			} else {
				textMapData ["progressState"] = 1;
				textMapData ["progress"] = player.TopSubLevel+"/"+packs [i].levelCount;
			}
			// Icons are matched by position, with null when there are fewer sprites than packs. A
			// pack is unlocked when its 1-based number is at most TopMainLevel.
			m_GridView.AddItem (packs [i].title, Icons.Length > i ? Icons [i] : null, 
				desc, 
				i+1 <= player.TopMainLevel, textMapData);
		}
		if (m_HasComingSoon) {
			m_GridView.AddItem ("coming soon", null, null, true);
		}
		// The grid takes a 0-based index, so the current pack number is reduced by one.
		m_GridView.ScrollTo (player.TopMainLevel - 1);
		m_GridView.onItemPointerClick.AddListener (OnGridItemClick);
	}

	void OnGridItemClick(AY_GridView.GridItem item) {
		// The "coming soon" item is recognised only by its caption, and it ignores clicks.
		if (item.caption == "coming soon") {
			return;
		}
		AY_AudioMgr.PlaySound ("OnButtonClick");
	    // The grid index is 0-based, while the selected pack is stored 1-based.
	    player.SelectedMainLevel = item.itemIndex+1;
	    viewManager.GotoScreen("SubLevelScreen", GetEffectParam("SubLevelScreen", viewName, SCREEN_FORWARD));
	    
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
