// The start: plays the engine's part for the game's main scene (or, with "test", the test scene).
// It loads the scene (SceneLoader), runs frames through the engine stand-in and prints each view as it opens,
// with the texts on it, and the IMGUI labels and buttons as they are drawn. With no input it runs the given
// number of frames; each line of input is one player's action (Actions), followed by frames.
// Usage: dotnet run --project example [-- [test] [frames]] [< actions]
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

        SceneLoader.Load(testScene);
        Run(20);
        string line;
        bool acted = false;
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim() == "") continue;
            acted = true;
            // as the engine does with an input event's handler, an exception is logged and the frames go on
            try { Console.WriteLine("> " + Actions.Do(line)); }
            catch (Exception e) { Debug.LogException(e); }
            Run(60);
        }
        if (!acted) Run(frames - 20);
        Console.WriteLine("stopped after " + Time.frameCount + " frames");
        return 0;
    }

    static readonly HashSet<AY_UIView> shown = new HashSet<AY_UIView>();
    static readonly Dictionary<AY_UIView, (string texts, int since)> seen = new Dictionary<AY_UIView, (string, int)>();
    static string gui = "", shownMessage = "";

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) {
            Engine.RunFrame();
            int frame = Time.frameCount;
            AY_UIView[] open = UnityEngine.Object.FindObjectsOfType<AY_UIView>();
            // a view that was hidden is printed again when it shows again
            shown.RemoveWhere(v => !open.Contains(v));
            foreach (AY_UIView view in seen.Keys.Where(v => !open.Contains(v)).ToList()) seen.Remove(view);
            foreach (AY_UIView view in open) {
                if (shown.Contains(view)) continue;
                // a view is printed once its texts have stood for 0.75 s: its entry has ended and they are set
                string texts = string.Concat(view.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text)).Select(t => "\n    " + t.name + ": " + t.text));
                if (!seen.TryGetValue(view, out var last) || last.texts != texts) { seen[view] = (texts, frame); continue; }
                if (frame - last.since < 15) continue;
                shown.Add(view);
                Console.WriteLine("[frame " + frame + "] " + (view is AY_ScreenView ? "screen " : view is AY_DialogView ? "dialog " : "view ") + view.name + texts);
            }
            foreach (HintMessage message in UnityEngine.Object.FindObjectsOfType<HintMessage>()) {
                string text = message.MessageBar.activeInHierarchy ? message.Message.text : "";
                if (text != "" && text != shownMessage) Console.WriteLine("[frame " + frame + "] message: " + text);
                shownMessage = text;
            }
            string drawn = string.Join("\n    ", GUI.drawn);
            if (drawn != gui && GUI.drawn.Count > 0) Console.WriteLine("[frame " + frame + "] gui\n    " + drawn);
            gui = drawn;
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
