/*
 * Checks the services around play through the same harness: the stored sound setting, the rating
 * and questionnaire flow after a pack, help, the daily reminder, interstitial and banner ads,
 * parsing of reward and revenue amounts under other cultures, event tracking, cheat codes and the
 * alert dialog. Most tests start a game on a fresh data folder, store flags or remote parameters
 * with AY_Data, then drive taps and frames and read the views, stored values, or private SDK state
 * through reflection. Some services cache values for the whole process, so the Forget helpers
 * clear those statics. Tests that change them, or the current culture, restore them in finally
 * blocks.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RalbeVex.Private;
using RalbeVex.Public;
using GoogleMobileAds.Api;
using SimpleJSON;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
    /// <summary>
    /// Used for private statics that are read or reset once per process.
    /// </summary>
    const BindingFlags PrivateStatic = BindingFlags.NonPublic | BindingFlags.Static;
    /// <summary>
    /// The store page the rating flows are expected to open.
    /// </summary>
    const string StoreUrl = "https://play.google.com/store/apps/details?id=com.example.wordpuzzle";

    [Fact]
    public void TheSoundToggleMutesAndTheChoiceOutlivesARestart()
    {
        try {
            AY_ViewManager views = Harness.StartGame();
            // The folder is taken before the restart so the second start reads the same stored
            // choice.
            string dir = Application.persistentDataPath;
            SettingScreen settings = OpenSettings(views);
            Assert.True(settings.SoundToggle.isOn);
            Assert.Equal("SOUND ON", settings.SoundText.text);

            Actions.Tap(settings, "SoundToggle");
            Assert.True(AY_AudioMgr.soundMute);
            Assert.Equal("SOUND OFF", settings.SoundText.text);

            views = Restart(dir);
            settings = OpenSettings(views);
            Assert.True(AY_AudioMgr.soundMute);
            Assert.False(settings.SoundToggle.isOn);
            Assert.Equal("SOUND OFF", settings.SoundText.text);

            Actions.Tap(settings, "SoundToggle");
            Assert.False(AY_AudioMgr.soundMute);
            Assert.Equal("SOUND ON", settings.SoundText.text);
            // The key is read with default true, so false proves the value was written.
            Assert.False(AY_Data.GetBool("sys", "sound_mute", true));
        } finally {
            ForgetSound();
        }
    }

    [Fact]
    public void FinishingARatePackAsksForStarsAndFiveOpenTheStore()
    {
        ForgetOpenedUrl();
        // Pack 3 with qu_enable 0 shows RateDialog. Tapping OK without picking stars leads to the
        // store dialog.
        AY_ViewManager views = WinLastLevelOfPack(3, "qu_enable", 0);
        Assert.Equal("WinMainLevelScreen", views.GetCurrScreenName());
        Assert.Equal("RateDialog", views.GetCurrDialogName());

        Actions.Tap(Harness.Dialog<RateDialog>("RateDialog"), "btn_OK");
        Harness.Frames(20);
        Assert.Equal("RateAppDialog", views.GetCurrDialogName());
        Actions.Tap(Harness.Dialog<RateAppDialog>("RateAppDialog"), "btn_ToAppWin");
        Harness.Frames(20);
        Assert.Equal(StoreUrl, Application.lastOpenedURL);
        Assert.True(AY_Data.GetBool("apprecorder", "HaveClickRate", false));
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void FewerStarsLeadToTheSupportMailAndNoPromptFollows()
    {
        ForgetOpenedUrl();
        AY_ViewManager views = WinLastLevelOfPack(3, "qu_enable", 0);
        string dir = Application.persistentDataPath;
        RateDialog rate = Harness.Dialog<RateDialog>("RateDialog");
        // Three stars turn three star images yellow. OK then leads to the support mail dialog
        // instead of the store.
        Actions.Tap(rate, "btn_Star3");
        Assert.Equal(3, rate.RateStar.Count(s => s.sprite == rate.YellowStar));
        Actions.Tap(rate, "btn_OK");
        Harness.Frames(20);
        Assert.Equal("SendEmailDialog", views.GetCurrDialogName());
        Actions.Tap(Harness.Dialog<SendEmailDialog>("SendEmailDialog"), "btn_SendEmailWin");
        Harness.Frames(20);
        Assert.StartsWith("mailto:support@gamestudio.example?subject=", Application.lastOpenedURL);
        Assert.True(AY_Data.GetBool("apprecorder", "HaveClickEmailWithRate", false));

        // Starting again on the same folder keeps the stored mail flag, and winning pack 3 again
        // opens no dialog.
        Harness.Fresh(dir);
        views = WinLastLevelOfPack(3, "qu_enable", 0, dir);
        Assert.Equal("WinMainLevelScreen", views.GetCurrScreenName());
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void OnlyAListedPackAsksForARating()
    {
        // With qu_enable 1, pack 2 still opens no dialog after its win, so only certain packs
        // prompt.
        AY_ViewManager views = WinLastLevelOfPack(2, "qu_enable", 1);
        Assert.Equal("WinMainLevelScreen", views.GetCurrScreenName());
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void TheQuestionnaireReplacesTheRatingAndItsLastAnswerGivesHints()
    {
        ForgetOpenedUrl();
        string dir = Harness.Fresh();
        // qu_reward sets the questionnaire's hint reward, here 7, which also appears in its start
        // text.
        AY_Data.SetInt("appparams", "qu_reward", 7);
        AY_ViewManager views = WinLastLevelOfPack(3, "qu_enable", 1, dir);
        Assert.Equal("QuestionnaireDialog", views.GetCurrDialogName());
        QuestionnaireDialog qu = Harness.Dialog<QuestionnaireDialog>("QuestionnaireDialog");
        Assert.Equal("Help us improve", Field<UnityEngine.UI.Text>(qu, "m_StartTitleText").text);
        Assert.Equal("Answer a few questions and get 7 free hints.", Field<UnityEngine.UI.Text>(qu, "m_StartHintText").text);
        int hints = HintMgr.hintCount;

        // Actions.Tap returns a message instead of tapping when the button is not shown.
        Assert.Equal("RateBtn is not shown", Actions.Tap(qu, "RateBtn"));
        Actions.Tap(qu, "StartBtn");
        Harness.Frames(10);
        // Each of the three questions shows close plus three answers. QuCmpl stays false until the
        // third answer, which gives the 7 hints and moves to the thank-you page.
        for (int i = 1; i <= 3; i++) {
            Assert.Equal(new[] { "btn_CloseDialog", "Question" + i + "_0", "Question" + i + "_1", "Question" + i + "_2" }, Actions.Shown(qu));
            Assert.False(AY_Data.GetBool("apprecorder", "QuCmpl", false));
            Actions.Tap(qu, "Question" + i + "_1");
            Harness.Frames(10);
        }
        Assert.Equal(hints + 7, HintMgr.hintCount);
        Assert.True(AY_Data.GetBool("apprecorder", "QuCmpl", false));
        Assert.True(Field<GameObject>(qu, "m_RateObject").activeInHierarchy);
        Assert.Equal("Thank you!", Field<UnityEngine.UI.Text>(qu, "m_RateTitleText").text);
        Assert.Equal("StartBtn is not shown", Actions.Tap(qu, "StartBtn"));

        // The rate button on the thank-you page opens the store and closes the dialog.
        Actions.Tap(qu, "RateBtn");
        Harness.Frames(20);
        Assert.Equal(StoreUrl, Application.lastOpenedURL);
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void TheQuestionnairesBarCanBeLeftWithNoMark()
    {
        Harness.StartGame();
        // The bar is copied out of the prefab, so the toggle group is tested on its own.
        QuestionnaireDialog qu = Resources.Load<GameObject>("Prefabs/Dialogs/QuestionnaireDialog").GetComponent<QuestionnaireDialog>();
        AY_ToggleGroup bar = Object.Instantiate(SceneLoader.Part(qu, "m_Bar")).GetComponent<AY_ToggleGroup>();
        // Setting -1 after a selection must clear it and leave no toggle on.
        bar.SelectedIndex = 1;
        bar.SelectedIndex = -1;
        Assert.Equal(-1, bar.SelectedIndex);
        Assert.DoesNotContain(bar.GetComponentsInChildren<AY_Toggle>(true), t => t.isOn);
    }

    [Fact]
    public void HelpOpensFromThePlayGroundAndLeadsToHowToPlay()
    {
        AY_ViewManager views = PlayLevel(Harness.Fresh(), 1, 1);
        Actions.Tap(views.GetCurrScreen(), "btn_Help");
        Harness.Frames(20);
        Assert.Equal("HelpDialog", views.GetCurrDialogName());
        Actions.Tap(Harness.Dialog<HelpDialog>("HelpDialog"), "btn_HTPHelp");
        Harness.Frames(20);
        Assert.Equal("HowToPlayDialog", views.GetCurrDialogName());
        // HowToPlay opens over Help, so two dialogs are stacked.
        Assert.Equal(2, views.GetDialogCount());
    }

    [Fact]
    public void TheDailyReminderIsScheduledForTodayOrTheNextDailyPuzzle()
    {
        // Clears kept notifications so Reminder sees only what this start schedules.
        AY_Notification.RemoveAllNotifications();
        Harness.StartGame();
        object reminder = Reminder();
        // With today's puzzle unfinished, the reminder is for today at 18:00 and repeats.
        Assert.Equal(0, Get<int>(reminder, "afterDays"));
        Assert.Equal(18, Get<int>(reminder, "hour"));
        Assert.Equal(0, Get<int>(reminder, "minute"));
        Assert.True(Get<bool>(reminder, "isRepeat"));
        Assert.Equal("Daily Puzzle", Get<string>(reminder, "androidTitle"));
        Assert.Contains(Get<string>(reminder, "androidMessage"), new[] { "Your daily puzzle is ready!", "A new daily puzzle is waiting for you." });

        AY_Notification.RemoveAllNotifications();
        string dir = Harness.Fresh();
        GameApp.levelMgr.Init();
        // Today's daily level number is read after Init and stored as both reached and finished,
        // so today's puzzle counts as done.
        int today = GameApp.levelMgr.CurrentDailyLevel;
        AY_Data.SetBool("eventrecorder", "FirstRun", true);
        AY_Data.SetInt("apprecorder", "DailyTopReachedLevel", today);
        AY_Data.SetInt("apprecorder", "DailyTopFinishedLevel", today);
        // dp_nt_t gives the reminder time as hours and minutes. With today done, the reminder
        // moves to the next day at 07:45.
        AY_Data.SetString("appparams", "dp_nt_t", "07:45");
        Harness.StartGame(dir);
        reminder = Reminder();
        Assert.Equal(1, Get<int>(reminder, "afterDays"));
        Assert.Equal(7, Get<int>(reminder, "hour"));
        Assert.Equal(45, Get<int>(reminder, "minute"));
    }

    [Fact]
    public void AnInterstitialShowsOnAScreenChangeUnlessAdsAreRemoved()
    {
        try {
            string dir = Harness.Fresh();
            // The remote mads value is stored before the ad order is cleared, so the next read
            // picks it up.
            AY_Data.SetString("appparams", "mads", "a");
            ForgetAdOrder();
            AY_ViewManager views = Harness.StartGame(dir);
            // Both counters are read against values from before the screen change.
            int shown = AY_Data.GetInt("sys", "screen_ad_showed_count");

            OpenSettings(views);
            Assert.Equal(shown + 1, AY_Data.GetInt("sys", "screen_ad_showed_count"));
            Assert.Equal(1, AY_Data.GetInt("sys", "show_interstitial_count"));

            // With ads removed, the next screen change shows none and the count stays where it
            // was.
            AY_Data.SetInt("sys", "is_removeads", 1);
            Actions.Tap(views.GetCurrScreen(), "btn_OutSetting");
            Harness.Frames(40);
            Assert.Equal("HomeScreen", views.GetCurrScreenName());
            Assert.Equal(shown + 1, AY_Data.GetInt("sys", "screen_ad_showed_count"));
        } finally {
            ForgetAdOrder();
        }
    }

    [Fact]
    public void ARewardWithADecimalAmountIsSettledInALocaleWithDecimalCommas()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try {
            string dir = Harness.Fresh();
            // Setting an AppLovin key lets the AppLovin wrapper start with the game.
            AY_Data.SetString("appparams", "ad_applovin_id", "key");
            Harness.StartGame(dir);
            int? result = null;
            // fr-FR uses a decimal comma, yet the amount 2.5 in the listener message must still be
            // settled. The callback must receive 0 within 20 frames.
            CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
            AY_AppLovin.instance.ShowRewardAd(ret => result = ret, "test");
            GameObject.Find("AY_AppLovinListener").SendMessage("onAppLovinEventReceived", "REWARDAPPROVEDINFO|2.5|coins");
            Harness.Frames(20);
            Assert.Equal(0, result);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void TheBannerFollowsEachScreensMode()
    {
        AY_ViewManager views = Harness.StartGame();
        Assert.False(AY_AdsUtils.IsADBannerShow());

        // support_code_btn 1 makes the redeem button available on the settings screen.
        AY_Data.SetInt("appparams", "support_code_btn", 1);
        OpenSettings(views);
        // Settings shows the banner and the redeem screen hides it; going back brings it back. If
        // ads are removed while on redeem, returning leaves it hidden.
        Assert.True(AY_AdsUtils.IsADBannerShow());
        Harness.Go(views, "btn_Redeem", "RedeemScreen");
        Assert.False(AY_AdsUtils.IsADBannerShow());
        Assert.Equal("SettingScreen", Harness.Back(views));
        Assert.True(AY_AdsUtils.IsADBannerShow());

        Harness.Go(views, "btn_Redeem", "RedeemScreen");
        AY_Data.SetInt("sys", "is_removeads", 1);
        Assert.Equal("SettingScreen", Harness.Back(views));
        Assert.False(AY_AdsUtils.IsADBannerShow());
    }

    [Fact]
    public void ABannerThatFailsToLoadIsRequestedAgainAtTheNextShow()
    {
        Harness.StartGame();
        AY_AdMob admob = AY_AdMob.instance;
        admob.ShowBanner("test", true);
        // Calls the private failure handler as the SDK would on a failed load. The banner then
        // stops loading, and the next ShowBanner starts a new request that shows within two
        // frames.
        typeof(AY_AdMob).GetMethod("HandleBannerFailedToLoad", Private | PrivateStatic)
            .Invoke(admob, new object[] { null, new AdFailedToLoadEventArgs { Message = "No fill" } });
        Assert.False(admob.IsBannerLoading());
        admob.ShowBanner("test", true);
        Assert.True(admob.IsBannerLoading());
        Harness.Frames(2);
        Assert.True(admob.IsBannerShow());
    }

    [Fact]
    public void TrackedEventsReachTheServer()
    {
        AY_ViewManager views = Harness.StartGame();
        Harness.Frames(10);
        // Each stored event keeps its fields under "e" (name in "e", values v1 and v2) and base
        // fields under "b".
        Assert.Contains(GameServer.Server.Events, e => e["e"]["e"].Value == "screen_enter" && e["e"]["v1"].Value == "HomeScreen");
        int before = GameServer.Server.Events.Count;

        OpenSettings(views);
        // Single proves that opening settings sent exactly one screen_enter, with the new screen
        // as v1 and the previous one as v2.
        JSONNode sent = GameServer.Server.Events.Skip(before).Single(e => e["e"]["e"].Value == "screen_enter");
        Assert.Equal("SettingScreen", sent["e"]["v1"].Value);
        Assert.Equal("HomeScreen", sent["e"]["v2"].Value);
        Assert.False(string.IsNullOrEmpty(sent["e"]["s"].Value));
        Assert.Equal("1", sent["b"]["aid"].Value);
    }

    [Fact]
    public void TheInstallEventReportsTheModelAndSystemAsPlainText()
    {
        Harness.StartGame();
        // v2 carries the model alone, and v3 is the model followed by a space and further text.
        AY_GTA.TrackeventInstall(1);
        Harness.Frames(10);
        JSONNode install = GameServer.Server.Events.Last(e => e["e"]["e"].Value == "install")["e"];
        Assert.Equal(SystemInfo.deviceModel, install["v2"].Value);
        Assert.StartsWith(SystemInfo.deviceModel + " ", install["v3"].Value);
    }

    [Fact]
    public void APurchasesRevenueReachesAdjustAsPricedInALocaleWithDecimalCommas()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try {
            Harness.StartGame();
            AY_Data.SetString("appcfg", "adj_id", "app");
            AY_Data.SetString("appcfg", "adj_iap", "purchase");
            // Init runs after the ids are stored so Adjust picks them up.
            AY_Adjust.Init();
            // de-DE uses a decimal comma, yet the v3 string "0.99" must still become revenue 0.99.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            AY_Adjust.TrackEventExtensionAdjust(JSONNode.Parse("{\"event_name\":\"iap_end\",\"v1\":1,\"v3\":\"0.99\"}"));
            Assert.Equal(0.99, com.adjust.sdk.Adjust.TrackedEvents.Last().revenue);
        } finally {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LevelCheatsMoveTheProgressForwardOnly()
    {
        Harness.StartGame();
        // Cheats write progress straight to storage. A lower target and a non-numeric one both
        // leave TopLevel at 5.
        GameCheat.ExecuteCheatCode("gotolevel5");
        Assert.Equal(5, AY_Data.GetInt("apprecorder", "Level"));
        Assert.Equal(5, GameApp.player.TopLevel);
        GameCheat.ExecuteCheatCode("gotolevel3");
        GameCheat.ExecuteCheatCode("gotolevelx");
        Assert.Equal(5, GameApp.player.TopLevel);

        // unlockall sets TopLevel to the level count. The code matches regardless of case, and 999
        // is capped at one past the last level.
        GameCheat.ExecuteCheatCode("unlockall");
        Assert.Equal(GameApp.levelMgr.levelCount, GameApp.player.TopLevel);
        GameCheat.ExecuteCheatCode("GotoLevel999");
        Assert.Equal(GameApp.levelMgr.levelCount + 1, AY_Data.GetInt("apprecorder", "Level"));
        Assert.Equal(GameApp.levelMgr.levelCount + 1, GameApp.player.TopLevel);
    }

    [Fact]
    public void HintPurchaseAndFriendCheatsSetTheirState()
    {
        try {
            Harness.StartGame();
            int hints = HintMgr.hintCount;
            GameCheat.ExecuteCheatCode("rich");
            Assert.Equal(hints + 999, HintMgr.hintCount);
            GameCheat.ExecuteCheatCode("poor");
            Assert.Equal(0, HintMgr.hintCount);

            GameCheat.ExecuteCheatCode("buyfree");
            Assert.True(AY_IAPMgr.isTestMode);
            GameCheat.ExecuteCheatCode("buyfreeclose");
            Assert.False(AY_IAPMgr.isTestMode);

            GameCheat.ExecuteCheatCode("noninvitable");
            Assert.True(GameApp.player._non_invitable_friends_test);
            GameCheat.ExecuteCheatCode("resumeinvitable");
            Assert.False(GameApp.player._non_invitable_friends_test);
        } finally {
            // These statics would otherwise carry into later tests if an assertion failed.
            AY_IAPMgr.isTestMode = false;
            GameApp.player._non_invitable_friends_test = false;
        }
    }

    [Fact]
    public void ShowCheatsOpenTheirPanelsOnTheNextWin()
    {
        AY_ViewManager views = PlayLevel(Harness.Fresh(), 1, 1);
        // After showpack, winning sub-level 1 goes straight to WinMainLevelScreen with no dialogs.
        GameCheat.ExecuteCheatCode("showpack");
        SolveLevel(views);
        Assert.Equal("WinMainLevelScreen", views.GetCurrScreenName());
        Assert.Equal(0, views.GetDialogCount());

        NextPack(views);
        // On the next pack, showcmpl makes the win go to FinishGameScreen.
        GameCheat.ExecuteCheatCode("showcmpl");
        SolveLevel(views);
        Assert.Equal("FinishGameScreen", views.GetCurrScreenName());
    }

    [Fact]
    public void TheCheatDialogRunsTheCodeTypedIntoIt()
    {
        AY_ViewManager views = Harness.StartGame();
        int hints = HintMgr.hintCount;
        OpenSettings(views);
        // The cheat dialog button starts hidden. The scripted tap on btn_Cheat brings it out.
        Assert.Equal("btn_CheatDialog is not shown", Actions.Tap("btn_CheatDialog"));
        Actions.Do("tap btn_Cheat 30");
        Actions.Tap(views.GetCurrScreen(), "btn_CheatDialog");
        Harness.Frames(20);
        CheatDialog cheat = Harness.Dialog<CheatDialog>("CheatDialog");
        cheat.CodeInputField.text = "rich";
        // Running "rich" adds 999 hints and closes the dialog.
        Actions.Tap(cheat, "btn_ExcuteCheat");
        Harness.Frames(20);
        Assert.Equal(hints + 999, HintMgr.hintCount);
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void ATwoButtonAlertDrawsOkOnTheLeftAndCancelOnTheRight()
    {
        Harness.StartGame();
        bool ok = false;
        // The alert is drawn with immediate-mode GUI, and GUI.drawn records items in drawing
        // order, so Yes must come before No. Pressing Yes runs the OK callback; cancel has none.
        AY_Utils.OpenAlertDialog("Restore", "Restore purchases?", "Yes", "No", () => ok = true, null);
        Harness.Frames(1);
        Assert.Equal(new[] { "button: Yes", "button: No" }, GUI.drawn.Where(d => d.StartsWith("button")));
        Actions.Do("press Yes");
        Harness.Frames(1);
        Assert.True(ok);
    }

    static SettingScreen OpenSettings(AY_ViewManager views)
    {
        Harness.Go(views, "btn_Setting", "SettingScreen");
        return Harness.Screen<SettingScreen>();
    }

    static void NextPack(AY_ViewManager views)
    {
        Actions.Tap(views.GetCurrScreen(), "btn_NextPack");
        Harness.Frames(60);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
    }

    // Starts with the given appparams value and wins the last level of the pack as a player does.
    static AY_ViewManager WinLastLevelOfPack(int pack, string param, int value, string dir = null)
    {
        dir = dir ?? Harness.Fresh();
        AY_Data.SetInt("appparams", param, value);
        AY_ViewManager views = PlayLevel(dir, pack, 3);
        SolveLevel(views);
        return views;
    }

    // PlayGroundScreen on that level with the progress up to it, reached through HomeScreen and the pack and level grids.
    static AY_ViewManager PlayLevel(string dir, int pack, int sub)
    {
        AY_Data.SetBool("eventrecorder", "FirstRun", true);
        AY_Data.SetBool("eventrecorder", "FirstHTP", true);
        // Running level numbers go three per pack, so pack 2, sub 1 gives 4.
        AY_Data.SetInt("apprecorder", "Level", pack * 3 - 3 + sub);
        return Harness.EnterLevel(dir, pack, sub);
    }

    // Swipes every word of the board along the game's own solution, then lets the win views pass.
    static void SolveLevel(AY_ViewManager views)
    {
        CoreController core = Actions.Core();
        // Solves a copy of the live private map so the solver does not change the game's own map.
        char[,] map = (char[,])typeof(CoreController).GetField("map", Private).GetValue(core);
        var paths = new List<List<CharVector2>>();
        Assert.True(LevelFactory.GetSimpleLevelSolutionEntrance(ref paths, core.levelInfo.words, LevelFactory.CopyMap(map, core.levelInfo.mapSize), core.levelInfo.mapSize));
        foreach (List<CharVector2> path in paths) {
            Actions.Swipe(core, path.Select(p => p.ToPos()).ToArray());
            Harness.Frames(60);
        }
        // A last wait lets the win views appear before the caller checks them.
        Harness.Frames(60);
    }

    static T Field<T>(object target, string name)
    {
        // Reads a private instance field by name and casts it to the expected type.
        return (T)target.GetType().GetField(name, Private).GetValue(target);
    }

    // The notification the SDK keeps for the daily puzzle (id 99); off the device nothing else records it.
    static object Reminder()
    {
        // notificationDatas is a private static dictionary keyed by notification id.
        var kept = (IDictionary)typeof(AY_Notification).GetField("notificationDatas", PrivateStatic).GetValue(null);
        Assert.True(kept.Contains(99));
        return kept[99];
    }

    static T Get<T>(object target, string property)
    {
        // Reads a public property of the kept notification by name.
        return (T)target.GetType().GetProperty(property).GetValue(target);
    }

    static AY_ViewManager Restart(string dir)
    {
        // Clears the sound cache so the next start reads the stored setting again.
        ForgetSound();
        return Harness.StartGame(dir);
    }

    // The audio manager reads the sound switch once per process.
    static void ForgetSound()
    {
        typeof(AY_AudioMgr).GetField("initialized", PrivateStatic).SetValue(null, false);
    }

    // The ad order is read from the remote parameters once per process.
    static void ForgetAdOrder()
    {
        typeof(AY_AdsMgr).GetField("interstitialAdSort", PrivateStatic).SetValue(null, null);
    }

    static void ForgetOpenedUrl()
    {
        // Clearing the last opened URL means each rating test sees only what it opens itself.
        typeof(Application).GetProperty("lastOpenedURL").SetValue(null, null);
    }
}
