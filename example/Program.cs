// The start: plays the engine's part for the game's main scene (or, with "test", the test scene).
// It creates the scene's root objects as the engine would load them, runs frames through the engine
// stand-in and prints each view as it opens, with the texts on it.
// Usage: dotnet run --project example [-- [test] [frames]]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        bool testScene = args.Contains("test");
        int frames = 300;
        foreach (string a in args) int.TryParse(a, out frames);
        if (frames <= 0) frames = 300;

        Application.dataPath = FindSrc();
        Console.WriteLine("data: " + Application.persistentDataPath);

        if (testScene) {
            // the test scene's view manager opens ScreenSimple itself, with no default screen
            Resources.Load<GameObject>("TestRoot").GetComponent<TestRoot>().defaultViewName = "";
            CreateRoot("TestRoot", "viewroot");
        } else {
            CreateRoot("GameApp", "Untagged");
            CreateRoot("AY_ViewManager", "viewroot");
        }

        var shown = new HashSet<AY_UIView>();
        var seen = new Dictionary<AY_UIView, int>();
        for (int frame = 1; frame <= frames; frame++) {
            Engine.RunFrame();
            foreach (AY_UIView view in UnityEngine.Object.FindObjectsOfType<AY_UIView>()) {
                if (shown.Contains(view)) continue;
                // a view is printed once it has been open two frames, when its texts are set
                if (!seen.ContainsKey(view)) { seen[view] = frame; continue; }
                if (frame - seen[view] < 2) continue;
                shown.Add(view);
                Print(frame, view);
            }
        }
        Console.WriteLine("stopped after " + frames + " frames");
        return 0;
    }

    // A scene's root object, as the engine loads it: the object of that name with its script.
    static void CreateRoot(string name, string tag)
    {
        GameObject asset = Resources.Load<GameObject>(name);
        asset.tag = tag;
        GameObject go = UnityEngine.Object.Instantiate(asset);
        go.name = name;
    }

    static void Print(int frame, AY_UIView view)
    {
        Console.WriteLine("[frame " + frame + "] " + (view is AY_ScreenView ? "screen " : view is AY_DialogView ? "dialog " : "view ") + view.name);
        foreach (Text text in view.GetComponentsInChildren<Text>(true)) {
            if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("    " + text.name + ": " + text.text);
        }
    }

    static string FindSrc()
    {
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory }) {
            for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent) {
                if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj"))) return Path.Combine(dir.FullName, "src");
            }
        }
        throw new DirectoryNotFoundException("src/ of the game not found");
    }
}
