/*
 * Drives the game through a harness, one frame at a time, and checks play on the board: taking
 * words by swipe, hints and their stored per-level record, the solution guide, stuck boards,
 * prompt and tween timing, progression and rewards, the daily level, and the LevelInfo and
 * LevelFactory helpers called directly. Each test builds a fresh data folder with Prepare, enters
 * a level through Harness, and reads results from the CoreController, from screen parts found by
 * name, and from values kept with AY_Data. Board turns the letters into one comparable string.
 * PlayAll swipes every path the game's own solver finds. Until polls a condition frame by frame,
 * because transitions take several frames to finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalbeVex.Public;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Lets tests read and set private instance fields by reflection, such as the guide hand and
    /// the rotation animation's flags.
    /// </summary>
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void SwipingAWordTakesItAndAllWordsWinTheLevel()
    {
        // Pack 1, level 1 is a 2x2 board. Board lists row 0 first, so "UP/OG" means row 0 reads UP
        // and row 1 reads OG.
        AY_ViewManager views = OpenLevel(1, 1);
        CoreController core = Actions.Core();
        Assert.Equal("UP/OG", Board(core));

        // This path spells no word of the level, so the board is unchanged and no hint record
        // exists yet; GetString falls back to its default "n".
        Actions.Swipe(core, "00", "10");
        Harness.Frames(40);
        Assert.Equal("UP/OG", Board(core));
        Assert.Equal("n", AY_Data.GetString("hintrecorder", "1", "n"));

        // This path takes a word. Its letters go, the row above drops into row 0 and leaves row 1
        // empty ("--"), and the first hint record for level 1 is written.
        Actions.Swipe(core, "00", "01");
        Harness.Frames(40);
        Assert.Equal("OG/--", Board(core));
        Assert.Equal("q_0_0_0_1_0_0", AY_Data.GetString("hintrecorder", "1", "n"));

        // Taking the last word updates the record at once, before any frames pass, and the game
        // moves on to level 2 within 200 frames.
        Actions.Swipe(core, "01", "00");
        Assert.Equal("q_0_0_1_1_0_1", AY_Data.GetString("hintrecorder", "1", "n"));
        Assert.True(Until(() => core.level == 2, 200));
        // Extra frames let the next board finish appearing before its letters are read.
        Harness.Frames(60);
        Assert.Equal("AN/TO", Board(core));
    }

    [Fact]
    public void AHintShowsALetterAndCostsOneHint()
    {
        // With one hint in stock, the plain hint button shows and the button for getting more
        // hints is hidden.
        AY_ViewManager views = OpenLevel(1, 1, hints: 1);
        CoreController core = Actions.Core();
        PlayGroundScreen screen = Harness.Screen<PlayGroundScreen>();
        Assert.True(SceneLoader.Part(screen, "m_HintButton").activeSelf);
        Assert.False(SceneLoader.Part(screen, "m_MoreHintButton").activeSelf);

        // The hint sets the first answer box to state 1 and leaves its neighbour at 0. It spends
        // the only hint, so the two buttons swap visibility.
        Actions.Tap(screen, "btn_Hint");
        Harness.Frames(5);
        Assert.Equal(1, core.GetAnswerBox(0, 0).state);
        Assert.Equal(0, core.GetAnswerBox(0, 1).state);
        Assert.Equal("q_1_0_0_0_0_0", AY_Data.GetString("hintrecorder", "1", "n"));
        Assert.Equal(0, HintMgr.hintCount);
        Assert.False(SceneLoader.Part(screen, "m_HintButton").activeSelf);
        Assert.True(SceneLoader.Part(screen, "m_MoreHintButton").activeSelf);
    }

    [Fact]
    public void AHintedCellOpenedAndClosedAgainShowsItsHintedBackground()
    {
        OpenLevel(1, 1, hints: 1);
        CoreController core = Actions.Core();
        // After a hint on box (0,0), taking the word moves that box to state 2.
        Actions.Tap(Harness.Screen<PlayGroundScreen>(), "btn_Hint");
        Harness.Frames(40);
        Actions.Swipe(core, "11", "10");
        Harness.Frames(40);
        Assert.Equal(2, core.GetAnswerBox(0, 0).state);

        // Reset rebuilds the level. The box that had been hinted returns to state 1 with its
        // hinted image enabled, not to the plain unhinted look.
        core.Reset(null, false, true);
        Harness.Frames(5);
        Assert.Equal(1, core.GetAnswerBox(0, 0).state);
        Assert.True(core.GetAnswerBox(0, 0).HintedImage.enabled);
    }

    [Fact]
    public void HintsAreFreeWhenReplayingASolvedLevel()
    {
        // Reached level 3 puts level 2 behind the player. Its record is seeded with the same
        // string the first test produced after finishing a level.
        string dir = Prepare(3, true, 1);
        AY_Data.SetString("hintrecorder", "2", "q_0_0_1_1_0_1");
        AY_ViewManager views = Harness.EnterLevel(dir, 1, 2);
        Actions.Tap(views.GetCurrScreen(), "btn_Hint");
        Harness.Frames(5);
        // The hint still reveals a letter, but the count stays at 1 and the stored record is left
        // as it was.
        Assert.Equal(1, Actions.Core().GetAnswerBox(0, 0).state);
        Assert.Equal(1, HintMgr.hintCount);
        Assert.Equal("q_0_0_1_1_0_1", AY_Data.GetString("hintrecorder", "2", "n"));
    }

    [Fact]
    public void TheSolutionCostsItsHintsOnce()
    {
        string dir = Prepare(1, true, 0);
        AY_Data.SetString("hintrecorder", "1", "q_2_2_0_0_0_0");
        AY_ViewManager views = Harness.EnterLevel(dir, 1, 1);
        CoreController core = Actions.Core();
        PlayGroundScreen screen = Harness.Screen<PlayGroundScreen>();

        // With zero hints the solution cannot be paid for. Confirming leads to the shop, and the
        // level stays unsolved once the shop is closed.
        UseSolution(screen);
        Assert.Equal("ShopDialog", views.GetCurrScreenOrDialogName());
        Actions.Tap(Harness.Dialog<AY_DialogView>("ShopDialog"), "btn_CloseDialog");
        Harness.Frames(30);
        Assert.False(core.IsSolutioned());

        HintMgr.IncreaseHint(2, 5);
        // After the grant the solution goes through: no dialog stays open, the count ends at 1,
        // the level is marked solutioned and in solution mode, the record changes, and the
        // solution button stops being interactable.
        UseSolution(screen);
        Assert.Equal(0, views.GetDialogCount());
        Assert.Equal(1, HintMgr.hintCount);
        Assert.True(core.IsSolutioned());
        Assert.True(core.inSolution);
        Assert.Equal("q_2_2_0_0_1_0", AY_Data.GetString("hintrecorder", "1", "n"));
        Assert.False(SceneLoader.Part(screen, "m_SolutionButton").GetComponent<AY_Button>().interactable);

        // Tapping the solution button again opens nothing and takes no further hint.
        Actions.Tap(screen, "btn_Solution");
        Harness.Frames(20);
        Assert.Equal(0, views.GetDialogCount());
        Assert.Equal(1, HintMgr.hintCount);
    }

    [Fact]
    public void TheSolutionsGuideShowsTheNextWordWhereItIsAfterAnotherWordIsTaken()
    {
        string dir = Prepare(1, true, 1);
        AY_Data.SetString("hintrecorder", "1", "q_2_2_0_0_0_0");
        Harness.EnterLevel(dir, 1, 1);
        CoreController core = Actions.Core();
        UseSolution(Harness.Screen<PlayGroundScreen>());
        Assert.True(core.inSolution);

        // The player takes a word other than the guided one, and the letters move. The private
        // guideHand must then settle on the button now at row 0, column 1, and Until gives it up
        // to 200 frames to get there.
        Actions.Swipe(core, "00", "01");
        Harness.Frames(40);
        Assert.Equal("OG/--", Board(core));
        var hand = (RectTransform)typeof(CoreController).GetField("guideHand", Private).GetValue(core);
        Assert.True(Until(() => hand.localPosition == core.FindCharBtn(0, 1).transform.localPosition, 200));
    }

    [Fact]
    public void AStuckBoardIsSeenAndReloadRebuildsIt()
    {
        // Pack 3, level 2 is a 4x4 board. A reached value of 8 follows the pack*3-3+sub count that
        // PlayLevel uses.
        AY_ViewManager views = OpenLevel(3, 2, reached: 8);
        CoreController core = Actions.Core();
        PromptBar stuck = SceneLoader.Part(Harness.Screen<PlayGroundScreen>(), "m_StuckPrompt").GetComponent<PromptBar>();
        Assert.Equal("WNDA/IWHS/NION/RALI", Board(core));

        // Taking this word leaves letters that cannot spell the remaining words. The stuck prompt
        // appears and the StackMention flag is stored.
        Actions.Swipe(core, "00", "10", "01", "02");
        Harness.Frames(40);
        Assert.Equal("NWHA/RIOS/-ALN/---I", Board(core));
        Assert.True(stuck.gameObject.activeSelf);
        Assert.True(AY_Data.GetBool("eventrecorder", "StackMention", false));

        // Reload restores the board as first loaded and hides the prompt again.
        Actions.Tap(views.GetCurrScreen(), "btn_Reload");
        Harness.Frames(40);
        Assert.Equal("WNDA/IWHS/NION/RALI", Board(core));
        Assert.False(stuck.gameObject.activeSelf);
    }

    [Fact]
    public void APromptOpenedAgainIsNotHiddenByTheCloseBefore()
    {
        OpenLevel(1, 1);
        PromptBar bar = SceneLoader.Part(Harness.Screen<PlayGroundScreen>(), "m_StuckPrompt").GetComponent<PromptBar>();
        // Open, close and open again within a few frames. The second Open must leave the bar
        // active, not be undone by the close that was still under way.
        bar.Open();
        Harness.Frames(10);
        bar.Close();
        Harness.Frames(2);
        bar.Open();
        Harness.Frames(20);
        Assert.True(bar.gameObject.activeSelf);
    }

    [Fact]
    public void ALetterScaleTweenWaitsItsDelayThenCallsBack()
    {
        OpenLevel(1, 1);
        CharButton letter = Actions.Core().FindCharBtn(0, 0);
        // The scale stays at 1 for the first 10 frames while the delay runs. It has reached 0
        // after 20 more, and by then the named callback has deactivated the letter's Content.
        RectTweenHelper.Tween(letter.GetComponent<RectTransform>(), Vector2.zero, RectTweenType.LocalScale, 0.1f, AY_Tween.EaseType.linear, 1f, "CharacterButtonDisable");
        Harness.Frames(10);
        Assert.Equal(1f, letter.transform.localScale.x);
        Harness.Frames(20);
        Assert.Equal(0f, letter.transform.localScale.x);
        Assert.False(letter.Content.activeSelf);
    }

    [Fact]
    public void ASoftStopEndsTheReloadButtonsTurnAndKeepsItsLoopSetting()
    {
        OpenLevel(1, 1);
        GameObject reload = SceneLoader.Part(Harness.Screen<PlayGroundScreen>(), "m_ReloadButton");
        // Runs the same check twice, once with the loop flag off and once with it on.
        foreach (bool loop in new[] { false, true })
        {
            // A fresh RotationAnim goes on the reload button each pass. Its private target and
            // loop are set by reflection, and one frame lets it start before StartRotate is
            // called.
            RotationAnim anim = reload.AddComponent<RotationAnim>();
            typeof(RotationAnim).GetField("m_Target", Private).SetValue(anim, reload);
            typeof(RotationAnim).GetField("m_Loop", Private).SetValue(anim, loop);
            Harness.Frames(1);
            anim.StartRotate();
            Harness.Frames(5);
            // After this stop, the private rotating flag must turn false within 200 frames, and
            // m_Loop must keep the value set above rather than being cleared.
            anim.StopRotate(true, false);
            Harness.Frames(200);
            Assert.False((bool)typeof(RotationAnim).GetField("rotating", Private).GetValue(anim));
            Assert.Equal(loop, (bool)typeof(RotationAnim).GetField("m_Loop", Private).GetValue(anim));
            // Removing this pass's component keeps it from acting together with the next pass's
            // animation on the same button.
            UnityEngine.Object.Destroy(anim);
        }
    }

    [Fact]
    public void HowToPlayOpensOnTheFirstLevelOnly()
    {
        // Because How To Play has not been seen, entering level 1 opens its dialog and stores
        // FirstHTP.
        AY_ViewManager views = OpenLevel(1, 1, htpSeen: false);
        Assert.Equal("HowToPlayDialog", views.GetCurrScreenOrDialogName());
        Assert.True(AY_Data.GetBool("eventrecorder", "FirstHTP", false));
        Actions.Tap(Harness.Dialog<AY_DialogView>("HowToPlayDialog"), "btn_CloseDialog");
        Harness.Frames(30);

        // Going back to the level grid and entering the first item again must not open the dialog
        // a second time.
        Actions.Tap(views.GetCurrScreen(), "btn_Back");
        Harness.Frames(40);
        Assert.Equal("SubLevelScreen", views.GetCurrScreenName());
        Actions.TapItem(0);
        Harness.Frames(60);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
        Assert.Equal(0, views.GetDialogCount());
    }

    [Fact]
    public void FinishingAPackRewardsHintsAndOpensTheNextPackAndTheLastLevelEndsTheGame()
    {
        // Sub-level 3 is the last of pack 1. The player starts with reached 3 and no hints.
        AY_ViewManager views = OpenLevel(1, 3, reached: 3, hints: 0);
        PlayAll(Actions.Core());
        // The sub-level win dialog comes first and the pack win screen follows. The reward leaves
        // 3 hints, sets Level to 4 and TopMainLevel to 2.
        Assert.True(Until(() => views.GetCurrScreen().GetComponentInChildren<WinSubLevelDialog>() != null, 100));
        Assert.True(Until(() => views.GetCurrScreenName() == "WinMainLevelScreen", 300));
        Assert.Equal(3, HintMgr.hintCount);
        Assert.Equal(4, AY_Data.GetInt("apprecorder", "Level", 0));
        Assert.Equal(2, GameApp.player.TopMainLevel);

        // Pack 6, sub-level 3 is running number 18. Winning it reaches FinishGameScreen, stores
        // Level 19 and gives no hints.
        views = OpenLevel(6, 3, reached: 18, hints: 0);
        PlayAll(Actions.Core());
        Assert.True(Until(() => views.GetCurrScreenName() == "FinishGameScreen", 300));
        Assert.Equal(19, AY_Data.GetInt("apprecorder", "Level", 0));
        Assert.Equal(0, HintMgr.hintCount);
    }

    [Fact]
    public void ReplayingAnOldLevelGivesNoRewardAndGoesOnInPlace()
    {
        // Reached 4 is past this level, so winning it counts as a replay. Play goes on to level 4
        // on the same screen, with no hints given and Level unchanged.
        AY_ViewManager views = OpenLevel(1, 3, reached: 4, hints: 0);
        CoreController core = Actions.Core();
        PlayAll(core);
        Assert.True(Until(() => core.level == 4, 300));
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
        Assert.Equal(0, HintMgr.hintCount);
        Assert.Equal(4, AY_Data.GetInt("apprecorder", "Level", 0));
    }

    [Fact]
    public void TodaysDailyLevelPlaysAndRewardsOnce()
    {
        string dir = Prepare(1, true, 0);
        // Daily progress before the test: level 1 reached, none finished.
        AY_Data.SetInt("apprecorder", "DailyTopReachedLevel", 1);
        AY_Data.SetInt("apprecorder", "DailyTopFinishedLevel", 0);
        AY_ViewManager views = Harness.StartGame(dir);
        // The daily calendar starts three days ago, so today is daily level 3 whatever the date.
        AY_Data.SetString("gameparams", "dp_begin", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"), false);
        // Init runs again so the level manager picks up the dp_begin just stored.
        GameApp.levelMgr.Init();

        Actions.Tap(views.GetCurrScreen(), "btn_DailyLevel");
        Harness.Frames(60);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
        CoreController core = Actions.Core();
        Assert.Equal(GameMode.Daily, core.gameMode);
        Assert.Equal(3, core.level);
        // Finishing gives one hint, stores 3 as the top finished daily level, and writes level 3's
        // record under dailyrecorder.
        PlayAll(core);
        Assert.True(Until(() => views.GetCurrScreen().GetComponentInChildren<FinishDailyDialog>() != null, 100));
        Assert.Equal(1, HintMgr.hintCount);
        Assert.Equal(3, AY_Data.GetInt("apprecorder", "DailyTopFinishedLevel", 0));
        Assert.Equal("q_0_0_0_1_1_1_0_1", AY_Data.GetString("dailyrecorder", "3", "n"));
        Harness.Frames(30);

        // After going home, tapping daily again on the same day shows the finish dialog over
        // HomeScreen instead of a level, and gives no further hint.
        Actions.Tap(views.GetCurrScreen().GetComponentInChildren<FinishDailyDialog>(), "btn_AfterFinishDaily");
        Assert.True(Until(() => views.GetCurrScreenName() == "HomeScreen", 100));
        Actions.Tap(views.GetCurrScreen(), "btn_DailyLevel");
        Harness.Frames(60);
        Assert.Equal("HomeScreen", views.GetCurrScreenName());
        Assert.NotNull(views.GetCurrScreen().GetComponentInChildren<FinishDailyDialog>());
        Assert.Equal(1, HintMgr.hintCount);
    }

    [Fact]
    public void LevelInfoReadsTheQueueTheWordsAndTheTrace()
    {
        // Nine queue cells give mapSize 3. words_seq is split on spaces into wordsOrig and
        // stripped of punctuation into words, and the words array is ignored. For "IT'S",
        // charIndicesInOrig is {0,1,3}, skipping the apostrophe at 2. The trace loses its brackets
        // and its trailing '#'s.
        var seq = new LevelInfo("{\"queue\":\"SUNEAT---\",\"words_seq\":\"SEA, IT'S\",\"words\":[\"X\"],\"trace\":\"[SEA#TUN##]\"}");
        Assert.Equal(3, seq.mapSize);
        Assert.Equal(new[] { "SEA,", "IT'S" }, seq.wordsOrig);
        Assert.Equal(new[] { "SEA", "ITS" }, seq.words);
        Assert.Equal(new[] { 0, 1, 3 }, seq.charIndicesInOrig[1]);
        Assert.Equal("SEA#TUN", seq.trace);

        // Without words_seq, the words array is used as given and no trace is set.
        var list = new LevelInfo("{\"queue\":\"UPOG\",\"words\":[\"GO\",\"UP\"]}");
        Assert.Equal(2, list.mapSize);
        Assert.Equal(list.words, list.wordsOrig);
        Assert.Null(list.trace);
        // ToJson round-trips the queue and words but writes no words_seq.
        var back = new LevelInfo(seq.ToJson());
        Assert.Equal(seq.queue, back.queue);
        Assert.Equal(seq.words, back.words);
        Assert.True(seq.ToJson()["words_seq"] == null);

        // Queue lengths 4, 5, 9, 10 and 49 give mapSize 2, 3, 3, 4 and 7, the smallest n with n*n
        // at least the length.
        Assert.Equal(new[] { 2, 3, 3, 4, 7 }, new[] { 4, 5, 9, 10, 49 }.Select(n => new LevelInfo("{\"queue\":\"" + new string('A', n) + "\",\"words\":[\"A\"]}").mapSize));
        // FromJson fails with no queue, with an 11-letter word on a 4-cell board, and with a
        // words_seq holding only a space.
        Assert.False(new LevelInfo().FromJson("{\"words\":[\"GO\"]}"));
        Assert.False(new LevelInfo().FromJson("{\"queue\":\"UPOG\",\"words\":[\"ABCDEFGHIJK\"]}"));
        Assert.False(new LevelInfo().FromJson("{\"queue\":\"UPOG\",\"words_seq\":\" \"}"));
    }

    [Fact]
    public void HintRecordsAreWrittenAndReadBackInBothFormats()
    {
        string dir = Prepare(1, true, 0);
        // Level 1 gets a "q_" record that entering the level rewrites. Level 2 gets a record in
        // the all-digit form.
        AY_Data.SetString("hintrecorder", "1", "q_5_0_0_0_0_0");
        AY_Data.SetString("hintrecorder", "2", "120011");
        AY_ViewManager views = Harness.EnterLevel(dir, 1, 1);
        CoreController core = Actions.Core();
        bool solved;
        int used;

        // Entering level 1 replaces its record and leaves box (1,1) at state 1. The count read
        // back is 4 used, not solved.
        Assert.Equal("q_2_2_0_0_0_0", AY_Data.GetString("hintrecorder", "1", "n"));
        Assert.Equal(1, core.GetAnswerBox(1, 1).state);
        GameApp.player.HintGetLevelUsedCount("hintrecorder", 1, out solved, out used);
        Assert.Equal((false, 4), (solved, used));

        PlayAll(core);
        Assert.Equal("q_2_2_1_1_0_1", AY_Data.GetString("hintrecorder", "1", "n"));
        // This overload takes pack and sub-level instead of a recorder name. Once the level is
        // solved it reports solved with the same 4 used.
        GameApp.player.HintGetLevelUsedCount(1, 1, out solved, out used);
        Assert.Equal((true, 4), (solved, used));

        // The all-digit record of level 2 still reads as solved with 3 used. Level 3 has no record
        // and reads as unsolved with 0.
        GameApp.player.HintGetLevelUsedCount("hintrecorder", 2, out solved, out used);
        Assert.Equal((true, 3), (solved, used));
        GameApp.player.HintGetLevelUsedCount("hintrecorder", 3, out solved, out used);
        Assert.Equal((false, 0), (solved, used));
    }

    [Fact]
    public void ABadRecordOfTheNextLevelIsRebuiltFromThatLevelAlone()
    {
        string dir = Prepare(1, true, 0);
        // A bad record for level 2 is replaced when the game moves on to level 2. The new one is
        // the same record that level 1 got on entry.
        AY_Data.SetString("hintrecorder", "2", "q_5_0_0_0_0_0");
        Harness.EnterLevel(dir, 1, 1);
        CoreController core = Actions.Core();
        PlayAll(core);
        Assert.True(Until(() => core.level == 2, 300));
        Assert.Equal("q_2_2_0_0_0_0", AY_Data.GetString("hintrecorder", "2", "n"));
    }

    [Fact]
    public void GeneratedMapsAreSolvableAndStuckBoardsAreSeen()
    {
        foreach (string[] words in new[] { new[] { "CAT", "DOG", "PIG" }, new[] { "HELLO", "WORLD" } })
        {
            // Three three-letter words get a 3x3 board; two five-letter words need 4x4.
            int n = words.Length == 3 ? 3 : 4;
            for (int k = 0; k < 200; k++)
            {
                var info = new LevelInfo(LevelFactory.GenerateMap(n, words));
                Assert.Equal(n * n, info.queue.Length);
                // The generated words come back in reverse order.
                Assert.Equal(words.Reverse(), info.words);
                // The board holds exactly the words' letters, with '-' in the remaining cells.
                Assert.Equal(string.Concat(words).OrderBy(c => c), info.queue.Where(c => c != '-').OrderBy(c => c));
                char[,] map = Map(info.queue, n);
                // Row 0 is the bottom, so no letter may sit above an empty cell in its column.
                for (int c = 0; c < n; c++)
                    for (int r = 1; r < n; r++)
                        Assert.False(map[r - 1, c] == '-' && map[r, c] != '-', info.queue);
                var solution = new List<List<CharVector2>>();
                // Every generated map must be solvable by the game's solver. The queue is passed
                // as the failure message.
                Assert.True(LevelFactory.GetSimpleLevelSolutionEntrance(ref solution, info.words, map, n), info.queue);
            }
        }

        // "AX-B" puts A and X in row 0 and '-' and B in row 1. The three lists show that being
        // stuck depends on the remaining words, not on the board alone.
        char[,] board = Map("AX-B", 2);
        Assert.True(LevelFactory.ifMapStuck(board, 2, new List<string> { "AB", "BA" }));
        Assert.False(LevelFactory.ifMapStuck(board, 2, new List<string> { "AB", "AX" }));
        Assert.False(LevelFactory.ifMapStuck(board, 2, new List<string> { "XB" }));
    }

    /// <summary>
    /// Taps the solution button and confirms in SolutionConfirmDialog, with frames for each dialog
    /// to open and close. Callers check the outcome, which is the shop when hints run short.
    /// </summary>
    static void UseSolution(PlayGroundScreen screen)
    {
        Actions.Tap(screen, "btn_Solution");
        Harness.Frames(20);
        Actions.Tap(Harness.Dialog<SolutionConfirmDialog>("SolutionConfirmDialog"), "btn_SolutionUse");
        Harness.Frames(30);
    }

    // A new data folder as a returning player left it: first run done, the reached level, How To Play seen or not, the hints.
    static string Prepare(int reached, bool htpSeen, int hints)
    {
        string dir = Harness.Fresh();
        AY_Data.SetBool("eventrecorder", "FirstRun", true);
        AY_Data.SetBool("eventrecorder", "FirstHTP", htpSeen);
        AY_Data.SetInt("apprecorder", "Level", reached);
        AY_Data.SetInt("ay_item_recorder", "hint", hints);
        return dir;
    }

    /// <summary>
    /// reached defaults to 1, so tests on later levels must pass it to have that level within
    /// progress.
    /// </summary>
    static AY_ViewManager OpenLevel(int pack, int sub, int reached = 1, bool htpSeen = true, int hints = 0)
    {
        return Harness.EnterLevel(Prepare(reached, htpSeen, hints), pack, sub);
    }


    // The letters on the board's buttons, row by row from the bottom.
    static string Board(CoreController core)
    {
        // For a 2x2 board the result looks like "UP/OG", with '-' in a cell whose button shows no
        // letter.
        int n = core.levelInfo.mapSize;
        return string.Join("/", Enumerable.Range(0, n).Select(r => string.Concat(Enumerable.Range(0, n).Select(c => core.FindCharBtn(r, c).Character.text))));
    }

    /// <summary>
    /// Cell i goes to row i / n and column i % n. The queue needs at least n*n characters.
    /// </summary>
    static char[,] Map(string queue, int n)
    {
        var map = new char[n, n];
        for (int i = 0; i < n * n; i++) map[i / n, i % n] = queue[i];
        return map;
    }

    // Swipes every word of the level, in an order and along paths that the game's own solver finds on the board.
    static void PlayAll(CoreController core)
    {
        int n = core.levelInfo.mapSize;
        var solution = new List<List<CharVector2>>();
        // The solver works on a map rebuilt from the displayed letters, so it sees the board as it
        // is now rather than as loaded.
        Assert.True(LevelFactory.GetSimpleLevelSolutionEntrance(ref solution, core.levelInfo.words, Map(Board(core).Replace("/", ""), n), n));
        for (int i = 0; i < solution.Count; i++)
        {
            // Between words, waits for the previous take to finish and then for the core to accept
            // input again.
            if (i > 0) Harness.Frames(40);
            Assert.True(Until(() => core.IsInteractable(), 200));
            Actions.Swipe(core, solution[i].Select(p => p.ToPos()).ToArray());
        }
    }

    static bool Until(Func<bool> done, int frames)
    {
        // Tests the condition before each frame and once more at the end. It returns true at once
        // if the condition already holds and gives up after the given number of frames.
        for (int i = 0; i < frames && !done(); i++) Harness.Frames(1);
        return done();
    }

}
