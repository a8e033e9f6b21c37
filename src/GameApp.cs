/*
 * Starts up the whole game. Awake sets the static Instance, input and frame-rate options, and
 * registers the gameparams data category. It then initialises the library, hints, language, ads
 * and levels in that order. Start then sets up social login, the player data, the main view
 * manager and notifications. The class also holds shared static state (the level manager, the
 * player and the current mode) and handles version updates and redeem actions.
 */
using System;
using SimpleJSON;
using UnityEngine;
using RalbeVex.Public;
using SYVORIX;

public class GameApp : AY_BaseGameApp
{
	public static GameApp Instance;

	public static LevelMgr levelMgr = new LevelMgr ();
    public static Player player = new Player();

	public int TargetFPS = 60;

	public DateTime AppStartTime;

	public static GameMode Mode;

	public static bool NewVersionFirstRun {
		get {
			return AY_RalbeVex.IsJustUpdated ();
		}
	}

    protected override void OnVersionUpdate()
    {
        // The stored value is a range split on a dash. With "3-7", a player updating from any
        // version from 3 through 6 has the notification request marked as shown. A part that is
        // not a number leaves its bound at 0.
        string shownVersionRange = AY_Data.GetString("gameparams", "nt_reqshown_ver", ParamsUtils.GetDefault<string>("nt_reqshown_ver"));
        string[] limits = shownVersionRange.Split(new[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

        int min;
        int.TryParse(limits[0], out min);
        int max;
        int.TryParse(limits[1], out max);

        if (RalbeVex.Public.AY_RalbeVex.GetVersionBeforeUpdate() >= min &&
            AY_RalbeVex.GetVersionBeforeUpdate() < max)
        {
            AY_Notification.MarkRegisterLocalRequstShown();
        }
    }

    bool appAwakened = false;
    
    void Awake()
    {
        base.Awake();
        Instance = this;
        Input.multiTouchEnabled = false;
        Application.targetFrameRate = TargetFPS;

        AppStartTime = DateTime.Now;

        AY_Data.AddResourceCategory("gameparams", "Data/gameparams");
        AY_RalbeVex.Init();

        //HINT parsing
        HintMgr.Init();

        //LOCALIZATION INIT
        AY_Localization.InitLanguage();

        ADHelper.Init();

        levelMgr.Init();

        appAwakened = true;
    }

    void Start()
    {
        InitGameForMobile();
    }

    void InitGameForMobile()
    {

        AY_Facebook.Init(null);

        player.InitData(false, null);

        //Main UIFrame
        SYVORIX.UIFrame.AY_ViewManager.main.Init();

        NotificationMgr.Init();
    }

    protected override bool DealRedeemAction(JSONNode actionJson)
    {
        bool alreadyDealt = false;
        if (actionJson != null && actionJson["action"] != null)
        {
            string action = actionJson["action"].Value;
            if (action == "restore_level" && actionJson["value"] != null)
            {
                // Quotes around the level value are stripped, so "\"12\"" and "12" both become the
                // cheat code gotolevel12.
                string levelStr = actionJson["value"].Value.Trim(new char[] { '\"' });
                GameCheat.ExecuteCheatCode("gotolevel" + levelStr, false);
                alreadyDealt = true;
            }
        }

        // Any other action falls through to the base handler, and its result is returned.
        if (!alreadyDealt)
        {
            return base.DealRedeemAction(actionJson);
        }
        return alreadyDealt;
    }
}
