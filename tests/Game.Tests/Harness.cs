// Test helper: starts the game through the start (example/: its scene data and the player's actions), on a fresh
// engine and a fresh data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // and the loading hud of the old scene, the ads made at the old start, the data the store had loaded
        SetStatic(typeof(AY_ViewManager), "loadingHudInit", false);
        SetStatic(typeof(RalbeVex.Private.AY_AdsMgr), "adsMap", new Dictionary<string, RalbeVex.Private.AY_BaseAds>());
        SetStatic(typeof(RalbeVex.Public.AY_Data), "projectNodes", new Dictionary<string, SimpleJSON.JSONNode>());
        SetStatic(typeof(RalbeVex.Public.AY_Data), "persistentNodes", new Dictionary<string, SimpleJSON.JSONNode>());
        GameServer.Server.Reset();
        Application.dataPath = Src;
        Application.persistentDataPath = dataDir ?? Path.Combine(Path.GetTempPath(), "wordgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Application.persistentDataPath);
        return Application.persistentDataPath;
    }

    // The main scene as the start loads it, then frames until HomeScreen is up.
    public static AY_ViewManager StartGame(string dataDir = null)
    {
        Fresh(dataDir);
        return Load();
    }

    public static AY_ViewManager Load(bool testScene = false)
    {
        SceneLoader.Load(testScene);
        Engine.RunFrames(10);
        return AY_ViewManager.main;
    }

    // Starts the game and opens PlayGroundScreen on that level as the player does: HomeScreen, the pack grid, the level grid.
    public static AY_ViewManager EnterLevel(string dir, int pack, int sub)
    {
        AY_ViewManager views = StartGame(dir);
        Actions.Tap(views.GetCurrScreen(), "btn_MainLevel");
        Frames(40);
        Actions.TapItem(pack - 1);
        Frames(40);
        Actions.TapItem(sub - 1);
        Frames(60);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenName());
        return views;
    }


    public static void Frames(int n) { Engine.RunFrames(n); }

    public static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static).SetValue(null, value);
    }

    public static T Screen<T>() where T : AY_ScreenView
    {
        return (T)AY_ViewManager.main.GetCurrScreen();
    }

    public static T Dialog<T>(string name) where T : AY_DialogView
    {
        return (T)AY_ViewManager.main.GetDialog(name);
    }

    // The back key, then the view that is on top.
    public static string Back(AY_ViewManager views)
    {
        Input.PressKey(KeyCode.Escape);
        Frames(40);
        return views.GetCurrScreenOrDialogName();
    }

    public static void Go(AY_ViewManager views, string button, string screen)
    {
        Actions.Tap(views.GetCurrScreen(), button);
        Frames(40);
        Assert.Equal(screen, views.GetCurrScreenName());
    }

    // The messages on show.
    public static string[] Messages()
    {
        return UnityEngine.Object.FindObjectsOfType<HintMessage>().Where(m => m.MessageBar.activeInHierarchy).Select(m => m.Message.text).ToArray();
    }

    public static AY_GridView Grid(AY_ViewManager views)
    {
        return views.GetCurrScreen().GetComponentInChildren<AY_GridView>();
    }
}
