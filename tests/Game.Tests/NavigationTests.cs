/*
 * Drives the game through its screens and checks what each step shows: the pack and level grids
 * that open up to the saved level, grid item recycling and selection, dialogs, queued messages and
 * the loading HUD, view transitions and animations, the back key, the test scene's IMGUI buttons
 * and audio, and the level-to-pack arithmetic. Tests start from Harness.StartGame or
 * Harness.Fresh. They tap through Actions, then advance a fixed number of frames with
 * Harness.Frames so transitions and timers have run before the asserts read the view manager.
 * Values saved with AY_Data between Fresh and the start are what the started game reads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using RalbeVex.Public;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class NavigationTests
{
    [Fact]
    public void PacksAndLevelsOpenUpToTheReachedLevel()
    {
        // Fresh returns the data directory. The values saved next go there, and StartGame(dir)
        // starts on that same directory, so the game begins with FirstRun set and the reached
        // level at 5.
        string dir = Harness.Fresh();
        AY_Data.SetBool("eventrecorder", "FirstRun", true);
        AY_Data.SetInt("apprecorder", "Level", 5);
        AY_ViewManager views = Harness.StartGame(dir);

        Actions.Tap(views.GetCurrScreen(), "btn_MainLevel");
        // The 40 frames after each tap let the screen change finish before the current screen name
        // is read.
        Harness.Frames(40);
        Assert.Equal("MainLevelScreen", views.GetCurrScreenName());
        // Grid indices are zero-based: level 5 lies in pack 2, so pack index 1 is open and index
        // 2, the next pack, is locked.
        AY_GridView packs = Harness.Grid(views);
        Assert.True(packs.GetItem(1).interactable);
        Assert.False(packs.GetItem(2).interactable);

        Actions.TapItem(1);
        Harness.Frames(40);
        Assert.Equal("SubLevelScreen", views.GetCurrScreenName());
        // The asserted counts fit three levels per pack, so level 5 is sub-level 2 of pack 2, at
        // index 1; index 2 is level 6, past the reached level.
        AY_GridView levels = Harness.Grid(views);
        Assert.Equal(3, levels.itemCount);
        Assert.True(levels.GetItem(1).interactable);
        Assert.False(levels.GetItem(2).interactable);
        // TapItem returns a message instead of tapping when the item refuses input, which shows
        // the locked level cannot be started.
        Assert.Equal("item 2 takes no tap", Actions.TapItem(2));

        Actions.TapItem(1);
        Harness.Frames(40);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
        // Opening index 1 starts the game in normal mode at level 5, the level that pack 2,
        // sub-level 2 maps back to.
        Assert.Equal(GameMode.Normal, GameApp.Mode);
        Assert.Equal(5, Actions.Core().level);
    }

    [Fact]
    public void TheLevelGridFollowsRemovedItemsAndScrolling()
    {
        AY_ViewManager views = Harness.StartGame();
        Actions.Tap(views.GetCurrScreen(), "btn_MainLevel");
        Harness.Frames(40);
        Actions.TapItem(0);
        Harness.Frames(40);
        AY_GridView levels = Harness.Grid(views);
        // Item 0 and item 2 are held before scrolling so the test can see which of them the grid
        // drops.
        AY_GridView.GridItem first = levels.GetItem(0), last = levels.GetItem(2);
        // OnPropertyChanged is private, so reflection reads it to check that a dropped item's
        // handlers are detached.
        FieldInfo handlers = typeof(AY_GridView.GridItem).GetField("OnPropertyChanged", BindingFlags.NonPublic | BindingFlags.Instance);
        levels.ScrollTo(2);
        Harness.Frames(5);
        // Scrolling to the last item destroys item 0's game object while item 2's stays; Unity's
        // == null is true for destroyed objects, which is how the removal is seen.
        Assert.True(first.gameObject == null && last.gameObject != null);
        Assert.Null(handlers.GetValue(first));

        levels.allowMultipleSelection = true;
        // With multiple selection on, indices 0 and 2 are both selected; removing item 1 shifts
        // the later selection down, so 2 becomes 1.
        levels.SelectItem(0);
        levels.SelectItem(2);
        levels.RemoveItem(1);
        Assert.Equal(new[] { 0, 1 }, levels.selectedIndices);
        // Index 1 now names the item that was index 2, so this removal destroys the held last item
        // and leaves item 0.
        levels.RemoveItem(1);
        Harness.Frames(5);
        Assert.True(last.gameObject == null);
        Assert.NotNull(levels.GetItem(0).gameObject);
    }

    [Fact]
    public void TheDefaultScrollbarIsLightGray()
    {
        Harness.Fresh();
        // The bar is built for the given grid object, and its Image carries the default colour
        // checked below.
        GameObject bar = AY_GridView.CreateDefaultScrollBar(new GameObject("Grid"));
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 0.15f), bar.GetComponent<Image>().color);
    }

    [Fact]
    public void DialogsMessagesAndTheLoadingHudOpenAndClose()
    {
        AY_ViewManager views = Harness.StartGame();

        // PopupDialogByDef opens the dialog by its definition name, and after 20 frames it is the
        // topmost screen-or-dialog name.
        views.PopupDialogByDef("HelpDialog");
        Harness.Frames(20);
        AY_DialogView help = Harness.Dialog<AY_DialogView>("HelpDialog");
        Assert.Equal("HelpDialog", views.GetCurrScreenOrDialogName());
        Actions.Tap(help, "btn_CloseDialog");
        Harness.Frames(1);
        // One frame after the close tap the dialog is still counted, as its closing runs over
        // several frames; 20 more frames remove it and destroy the object, so help compares equal
        // to null.
        Assert.Equal(1, views.GetDialogCount());
        Harness.Frames(20);
        Assert.Equal(0, views.GetDialogCount());
        Assert.True(help == null);
        Assert.Equal("HomeScreen", views.GetCurrScreenOrDialogName());

        // Two messages are queued: only the first is up after 2 frames, the second replaces it
        // within 80 more, and 80 after that none remain.
        AY_ViewManager.ShowMessage("Hint", "first");
        AY_ViewManager.ShowMessage("Hint", "second");
        Harness.Frames(2);
        Assert.Equal(new[] { "first" }, Harness.Messages());
        Harness.Frames(80);
        Assert.Equal(new[] { "second" }, Harness.Messages());
        Harness.Frames(80);
        Assert.Empty(Harness.Messages());

        // The stop button is refused at first: the first tap leaves the HUD active, and the same
        // tap after 25 frames closes it and marks it cancelled.
        AY_ViewManager.SetLoadingHud(true, 1f);
        LoadingHud loading = (LoadingHud)AY_ViewManager.loadingInstance;
        Assert.True(loading.gameObject.activeInHierarchy);
        Actions.Tap(loading, "btn_StopLoading");
        Assert.True(loading.gameObject.activeInHierarchy);
        Harness.Frames(25);
        Actions.Tap(loading, "btn_StopLoading");
        Assert.False(loading.gameObject.activeInHierarchy);
        Assert.True(loading.IsCancelled());
    }

    [Fact]
    public void ASubViewAddedWithoutAnEffectShows()
    {
        AY_ViewManager views = Harness.StartGame();
        // AddView with no effect argument shows the view directly, so after 5 frames it is fully
        // opaque and takes input.
        AY_View help = views.GetCurrScreen().AddView(AY_ViewType.Dialog, "HelpDialog");
        Harness.Frames(5);
        Assert.Equal(1f, help.alpha);
        Assert.True(help.interactable);
    }

    [Fact]
    public void ADialogKeptInTheCacheIsMadeFromItsDialogPrefab()
    {
        Harness.Fresh();
        SceneLoader.Load();
        // explicitCacheDialogs is set before any frame runs, so the cache is filled from it; the
        // popped dialog then comes from MoreHintDialog's own prefab, whose share button is named
        // btn_ShareF.
        AY_ViewManager.main.explicitCacheDialogs = "MoreHintDialog";
        Harness.Frames(10);
        AY_ViewManager.main.PopupDialog("MoreHintDialog");
        Harness.Frames(5);
        Assert.Equal("btn_ShareF", Harness.Dialog<MoreHintDialog>("MoreHintDialog").FBSharebtn.name);
    }

    [Fact]
    public void TwoHudsClosingAtOnceBothClose()
    {
        AY_ViewManager views = Harness.StartGame();
        // The two HUDs share one argument dictionary and are both removed with FadeOut in the same
        // frame, before either fade has run; after 40 frames none is left.
        var args = new Dictionary<string, object> { { "cancel_time", 1f }, { "allow_android_back_directly", false } };
        views.AddHud("LoadingHud", AY_EffectType.None, args);
        views.AddHud("LoadingHud", AY_EffectType.None, args);
        views.RemoveHud(0, AY_EffectType.FadeOut);
        views.RemoveHud(1, AY_EffectType.FadeOut);
        Harness.Frames(40);
        Assert.Equal(0, views.GetHudCount());
    }

    [Fact]
    public void ASlideWithNoViewBeforeSlidesTheViewIn()
    {
        AY_ViewManager views = Harness.StartGame();
        bool done = false;
        // Passing null as the view to leave still runs the slide on the entering screen, and the
        // completion callback fires within 10 frames.
        AY_TransitionEffect.Transit(null, views.GetCurrScreen().gameObject, 2, AY_Tween.Hash("effect", AY_EffectType.SlideToLeft, "time", 0.2f), o => done = true);
        Harness.Frames(10);
        Assert.True(done);
    }

    [Fact]
    public void AViewAnimationReadsNumberVarsAndStopsItsParticleAfterItsDurationAndLifetime()
    {
        Harness.StartGame();
        GameObject root = new GameObject("Anim"), particle = new GameObject("P");
        particle.transform.SetParent(root.transform);
        ParticleSystem ps = particle.AddComponent<ParticleSystem>();
        ps.duration = 1;
        ps.startLifetime = 2;
        AY_ViewAnim anim = root.AddComponent<AY_ViewAnim>();
        // m_EffectAsset is private, so reflection supplies the timeline XML: var d is 100, and the
        // Position element's x of @d+5 reads it, giving 105.
        typeof(AY_ViewAnim).GetField("m_EffectAsset", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(anim, new TextAsset(
            "<Anim><Vars><Var name=\"d\" type=\"Float\" value=\"100\"/></Vars><Timeline name=\"t\"><KeyPoint time=\"0\">"
            + "<Element type=\"Particle\" target=\"P\" action=\"play\"/><Element type=\"Position\" target=\"P\" x=\"@d+5\"/></KeyPoint></Timeline></Anim>"));
        // ParseData reads the XML, InitVars sets the vars, then Play runs timeline t; key point 0
        // is applied inside Play, as the position is already 105 before any frame runs.
        anim.ParseData();
        anim.InitVars();
        anim.Play("t");
        Assert.Equal(105f, particle.transform.localPosition.x);
        // The particle has duration 1 and start lifetime 2; it is still active after 50 frames and
        // turned off by 70.
        Harness.Frames(50);
        Assert.True(particle.activeSelf);
        Harness.Frames(20);
        Assert.False(particle.activeSelf);
    }

    [Fact]
    public void TheBackKeyLeavesEachScreenAlongTheGraph()
    {
        // Harness.Back presses back and returns the topmost name afterwards; on HomeScreen back
        // stays put.
        AY_ViewManager views = Harness.StartGame();
        Assert.Equal("HomeScreen", Harness.Back(views));

        // the Redeem button shows only when the remote config turns it on
        Harness.Go(views, "btn_Setting", "SettingScreen");
        // Actions.Tap returns a message when the button is not shown, so this checks the button is
        // hidden by default.
        Assert.Equal("btn_Redeem is not shown", Actions.Tap("btn_Redeem"));
        Assert.Equal("HomeScreen", Harness.Back(views));
        // Saving support_code_btn as 1 shows the button on the next visit to the settings screen,
        // and Redeem then backs out to Settings, then Home.
        AY_Data.SetInt("appparams", "support_code_btn", 1);
        Harness.Go(views, "btn_Setting", "SettingScreen");
        Harness.Go(views, "btn_Redeem", "RedeemScreen");
        Assert.Equal("SettingScreen", Harness.Back(views));
        Assert.Equal("HomeScreen", Harness.Back(views));

        // Shop opens ShopDialog over HomeScreen, so the screen stays HomeScreen while the topmost
        // name is the dialog.
        Harness.Go(views, "btn_Shop", "HomeScreen");
        Assert.Equal("ShopDialog", views.GetCurrScreenOrDialogName());
        Assert.Equal("HomeScreen", Harness.Back(views));

        Harness.Go(views, "btn_MainLevel", "MainLevelScreen");
        // The first pack and its first level lead to the playground with HowToPlayDialog over it;
        // back then closes the dialog and walks back one screen per press.
        Actions.TapItem(0);
        Harness.Frames(40);
        Actions.TapItem(0);
        Harness.Frames(80);
        Assert.Equal("HowToPlayDialog", views.GetCurrScreenOrDialogName());
        Assert.Equal("PlayGroundScreen", Harness.Back(views));
        Assert.Equal("SubLevelScreen", Harness.Back(views));
        Assert.Equal("MainLevelScreen", Harness.Back(views));
        Assert.Equal("HomeScreen", Harness.Back(views));
    }

    [Fact]
    public void TheTestSceneOpensScreenSimple()
    {
        Harness.Fresh();
        // Load(true) loads the test scene, whose view manager is a TestRoot starting on
        // ScreenSimple.
        AY_ViewManager views = Harness.Load(true);
        Harness.Frames(10);
        Assert.IsType<TestRoot>(views);
        Assert.Equal("ScreenSimple", views.GetCurrScreenName());

        AY_ScreenView simple = views.GetCurrScreen();
        // GUI.drawn records the IMGUI controls drawn, and Actions.Do presses one by its label.
        Assert.Equal(new[] { "button: Goto Screen", "button: Popup Dialog", "button: Audio Manager Test" }, GUI.drawn);
        Actions.Do("press Goto Screen");
        Harness.Frames(40);
        Assert.Equal("ScreenSimple2", views.GetCurrScreenName());
        Actions.Do("press Back");
        Harness.Frames(40);
        // Back returns the same ScreenSimple instance, so the screen was kept while ScreenSimple2
        // was up, not rebuilt.
        Assert.Same(simple, views.GetCurrScreen());
    }

    [Fact]
    public void TheTestScenePlaysPausesResumesAndStopsTheMusic()
    {
        Harness.Fresh();
        AY_ViewManager views = Harness.Load(true);
        Harness.Frames(10);
        Actions.Do("press Audio Manager Test");
        Harness.Frames(40);
        Assert.Equal("ScreenAudioTest", views.GetCurrScreenName());

        Actions.Do("press Play music");
        Harness.Frames(2);
        // Music plays on the AY_Music object: clip bg, looping, at volume 0.5.
        AudioSource music = GameObject.Find("AY_Music").GetComponent<AudioSource>();
        Assert.Equal(("bg", true, 0.5f), (music.clip.name, music.loop, music.volume));
        Assert.True(music.isPlaying);
        Actions.Do("press Pause music");
        Harness.Frames(2);
        Assert.Equal((false, true), (music.isPlaying, music.paused));
        // The slide to 0.2, done while paused, shows as the music's volume once it resumes.
        Actions.Do("slide 0 0.2");
        Actions.Do("press Resume music");
        Harness.Frames(2);
        Assert.Equal((true, false, 0.2f), (music.isPlaying, music.paused, music.volume));
        Actions.Do("press Stop music");
        Harness.Frames(2);
        // Stop leaves the music neither playing nor paused, unlike Pause.
        Assert.Equal((false, false), (music.isPlaying, music.paused));

        AudioSource sound = GameObject.Find("AY_Sound").GetComponent<AudioSource>();
        Actions.Do("press Play sound");
        Harness.Frames(2);
        Assert.True(sound.isPlaying);
        // Mute stops the playing sound and keeps a later Play sound silent.
        Actions.Do("press Mute");
        Harness.Frames(2);
        Assert.False(sound.isPlaying);
        Actions.Do("press Play sound");
        Harness.Frames(2);
        Assert.False(sound.isPlaying);
    }

    [Fact]
    public void LevelsMapToPacksAndBack()
    {
        Harness.Fresh();
        LevelMgr levels = GameApp.levelMgr;
        // Init fills the level manager before any conversion is called.
        levels.Init();
        // The results fit three levels per pack over six packs: level 3 ends pack 1, level 4
        // starts pack 2 and level 18 ends pack 6. Levels 0 and 19, outside 1 to 18, both map to
        // pack 6.
        Assert.Equal(new[] { 1, 1, 2, 6 }, new[] { 1, 3, 4, 18 }.Select(levels.ConvertToPack));
        Assert.Equal(6, levels.ConvertToPack(0));
        Assert.Equal(6, levels.ConvertToPack(19));
        // Level 5 is sub-level 2, and pack 2, sub-level 2 maps back to (2 - 1) * 3 + 2 = 5; pack
        // 6, sub-level 3 likewise gives 5 * 3 + 3 = 18.
        Assert.Equal(2, levels.ConvertToSubLevel(5));
        Assert.Equal(5, levels.ConvertToLevel(2, 2));
        Assert.Equal(18, levels.ConvertToLevel(6, 3));
        // Levels 3 and 18 close their packs; level 4 opens pack 2.
        Assert.True(levels.IsLastLevelOfPack(3));
        Assert.False(levels.IsLastLevelOfPack(4));
        Assert.True(levels.IsLastLevelOfPack(18));
    }

    [Fact]
    public void ScoresAndPackProgressFollowTheLevel()
    {
        Harness.Fresh();
        LevelMgr levels = GameApp.levelMgr;
        levels.Init();
        int from, to, now;
        // The pack and sub-level form gives a score range: pack 1 sub-level 1 runs 0 to 20, pack 2
        // sub-level 2 runs 230 to 260, pack 3 sub-level 1 runs 500 to 520.
        levels.ScoreGetByLevel(1, 1, out from, out to);
        Assert.Equal((0, 20), (from, to));
        levels.ScoreGetByLevel(2, 2, out from, out to);
        Assert.Equal((230, 260), (from, to));
        levels.ScoreGetByLevel(3, 1, out from, out to);
        Assert.Equal((500, 520), (from, to));
        // The single-level form gives one score; level 5 is pack 2, sub-level 2, so its 260
        // matches the upper bound asserted above, and level 0 gives 0.
        levels.ScoreGetByLevel(0, out now);
        Assert.Equal(0, now);
        levels.ScoreGetByLevel(3, out now);
        Assert.Equal(60, now);
        levels.ScoreGetByLevel(5, out now);
        Assert.Equal(260, now);

        // For reached level 5, in pack 2: pack 2 gives 1, the earlier pack 1 gives -2 and the
        // later pack 3 gives -1. Level 19 gives -2 for pack 6, although ConvertToPack(19) is 6.
        Assert.Equal(1, levels.GetPackProcess(2, 5));
        Assert.Equal(-2, levels.GetPackProcess(1, 5));
        Assert.Equal(-1, levels.GetPackProcess(3, 5));
        Assert.Equal(-2, levels.GetPackProcess(6, 19));
    }
}
