// Test helper: starts the game as the start (example/) does, on a fresh engine and a fresh data folder,
// and reaches the views' button actions the way AY_UIView wires them by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    // src/ of the game, found from this file's place in the tree (tests/Game.Tests/).
    public static string Src { get { return SrcFrom(); } }

    static string SrcFrom([CallerFilePath] string here = "")
    {
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "src"));
    }

    // A clean engine pointed at the game's data and at a new, empty data folder (or the given one).
    public static string Fresh(string dataDir = null)
    {
        Engine.Reset();
        // statics that a new process starts without: an upload cut off by the reset, a skip timed on the old clock
        SetStatic(typeof(RalbeVex.Private.AY_GTA_Uploader), "isSending", false);
        SetStatic(typeof(RalbeVex.Public.AY_AdsUtils), "skipInterstitialUntil", 0f);
        GameServer.Server.Reset();
        Application.dataPath = Src;
        Application.persistentDataPath = dataDir ?? Path.Combine(Path.GetTempPath(), "wordgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        return Application.persistentDataPath;
    }

    // The main scene: GameApp and the view manager tagged "viewroot", then frames until HomeScreen is up.
    public static AY_ViewManager StartGame(string dataDir = null)
    {
        Fresh(dataDir);
        Root("GameApp", "Untagged");
        Root("AY_ViewManager", "viewroot");
        Engine.RunFrames(10);
        return AY_ViewManager.main;
    }

    // A new process on the same data folder: the store lets go of what it had loaded.
    public static void Reload(string dir)
    {
        Fresh();
        RalbeVex.Public.AY_Data.GetString("sys", "any");
        RalbeVex.Public.AY_Data.GetString("appcfg", "any");
        Fresh(dir);
    }

    public static AY_ViewManager Restart(string dir)
    {
        Reload(dir);
        return StartGame(dir);
    }

    static void Root(string name, string tag)
    {
        GameObject asset = Resources.Load<GameObject>(name);
        asset.tag = tag;
        UnityEngine.Object.Instantiate(asset).name = name;
    }

    public static void Frames(int n) { Engine.RunFrames(n); }

    public static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
    }

    // Presses the button of that name on the view, as AY_Button does through BtnActions.
    public static void Click(AY_UIView view, string button)
    {
        var actions = (Dictionary<string, Action>)typeof(AY_UIView).GetField("BtnActions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
        Assert.True(actions.ContainsKey(button), view.name + " has no " + button);
        actions[button]();
    }

    public static T Screen<T>() where T : AY_ScreenView
    {
        return (T)AY_ViewManager.main.GetCurrScreen();
    }

    public static T Dialog<T>(string name) where T : AY_DialogView
    {
        return (T)AY_ViewManager.main.GetDialog(name);
    }

    // The board's parts that the editor wires into the PlayGroundScreen prefab: the letter and answer prefabs
    // with their scripts, the answer layout, the guide hand's sizes, the particle, the hidden stuck prompt and
    // the solution button's art, and the daily win dialog's buttons.
    public static void WireBoard()
    {
        GameObject screen = Resources.Load<GameObject>("Prefabs/Screens/PlayGroundScreen");
        CoreController core = screen.GetComponentsInChildren<CoreController>(true)[0];
        core.GetComponentsInChildren<CharButtonPool>(true)[0].Prefab = Resources.Load<GameObject>("CharButton");
        SetField(core, "m_AnswerCharPrefab", Resources.Load<GameObject>("AnswerBox"));
        SetField(core, "m_GuideHandSize", new float[] { 1, 1, 1, 1, 1, 1, 1 });
        Part(core, "m_AnswerContainer").AddComponent<UnityEngine.UI.VerticalLayoutGroup>();
        PlayGroundScreen play = screen.GetComponent<PlayGroundScreen>();
        SetField(play, "m_SolutionSprites", new[] { Resources.Load<Sprite>("solution"), Resources.Load<Sprite>("solution_used") });
        Part(play, "m_SolutionButton").AddComponent<UnityEngine.UI.Image>();
        Part(play, "m_SolutionButton").AddComponent<AY_Button>();
        Part(play, "m_RevealLetterParticle").AddComponent<ParticleSystem>();
        Part(play, "m_StuckPrompt").SetActive(false);
        FinishDailyDialog finish = Resources.Load<GameObject>("Prefabs/Dialogs/FinishDailyDialog").GetComponent<FinishDailyDialog>();
        foreach (string button in new[] { "m_HomeButton", "m_NewDailyButton" })
            Part(finish, button).AddComponent<AY_Button>();
    }

    static void SetField(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(owner, value);
    }

    // A serialized part of a view or script, as the GameObject it stands on.
    public static GameObject Part(object owner, string field)
    {
        object part = owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        return part as GameObject ?? ((Component)part).gameObject;
    }

    public static AY_GridView Grid(AY_ViewManager views)
    {
        return views.GetCurrScreen().GetComponentInChildren<AY_GridView>();
    }

    public static void ClickItem(AY_GridView grid, int index)
    {
        GameObject item = grid.ItemToView(grid.GetItem(index)).gameObject;
        ExecuteEvents.Execute(item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }
}
