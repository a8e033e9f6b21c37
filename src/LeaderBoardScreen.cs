/*
 * Shows the friends leaderboard. OnEnterEnd asks AY_Api for the level-based leaderboard and blocks
 * input behind the loading HUD. UpdateLBPool is the callback: it always releases input and the
 * HUD, but it builds rows only if this screen is still current, at most fifty.
 */
using System.Collections.Generic;
using UnityEngine;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class LeaderBoardScreen : AY_ScreenView 
{	
	public RectTransform LBPool;
	public GameObject LBPrefab;
    List<U_LBPrefab> AllLBs = new List<U_LBPrefab>();
    public override void OnLoad(object args)
    {
        base.OnLoad(args);
		AY_ViewManager.SetLoadingHud (true, 8);
    }

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        UpdateLB();
    }
    protected override void InitButton()
    {
        BtnActions.Add("btn_Back", BtnBack);
        BtnActions.Add("btn_Invite", BtnInvite);
        BtnActions.Add("btn_AndroidBack", BtnBack);
        base.InitButton();
    }
    static void BtnInvite()
    {
		FBHelper.ShowInviteDlg();
    }
    static void BtnBack()
    {
		AY_ViewManager.main.GotoScreenBack("HomeScreen");
    }

    public void UpdateLB()
    {
        AllLBs.Clear();
		AY_ViewManager.main.SetDisable ();
		AY_ViewManager.SetLoadingHud (true, 8);
		// The stored level defaults to 1 and is sent one lower, so a new player sends 0.
		int curLv = AY_Data.GetInt ("apprecorder", "Level", 1) - 1;

		AY_Api.GetNewLeaderBoards ("Level", UpdateLBPool, true, curLv);
    }

	public void UpdateLBPool(List<FBFriend> friends)
	{
		AY_ViewManager.main.SetEnable ();
		AY_ViewManager.SetLoadingHud (false, 8);
		// If the player left while the request was pending, no rows are created on a screen that
		// is no longer shown.
		if(viewManager.GetCurrScreen() == this)
		{
            RectTransform rt = LBPool.gameObject.GetComponent<RectTransform>();
            // Caps the list at fifty. Ranks come from i+1, so they run from 1 to 50.
            int count = friends.Count > 50 ? 50 : friends.Count;
            for (int i = 0; i < count; i++)
			{
				U_LBPrefab LB = null;
				LB = Instantiate (LBPrefab).GetComponent<U_LBPrefab> ();
				LB.transform.SetParent (LBPool, true);
				LB.transform.localScale = Vector3.one;
				AllLBs.Add(LB);
				U_LBPrefab.Update(LB, friends[i], i+1);	
			}

		}
	}
}
