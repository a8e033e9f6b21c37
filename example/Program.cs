// The start: plays the engine's part for the game's main scene (or, with "test", the test scene).
// It loads the scene (SceneLoader), runs frames through the engine stand-in and prints each view as it opens and
// whenever it changes, with the texts and the buttons on show, each message, and the IMGUI items as they are drawn.
// With no input it runs the given number of frames; each line of input is one player's action (Actions), followed by frames.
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
        Actions.RunFrames = Run;
        Run(20);
        string line;
        bool acted = false;
        while ((line = Console.ReadLine()) != null) {
            if (line.Trim() == "") continue;
            acted = true;
            // as the engine does with an input event's handler, an exception is logged and the frames go on
            try { Console.WriteLine("> " + Actions.Do(line)); }
            catch (Exception e) { Debug.LogException(e); }
            Run(80);
        }
        if (!acted) Run(frames - 20);
        Console.WriteLine("stopped after " + Time.frameCount + " frames");
        return 0;
    }

    static readonly Dictionary<AY_UIView, (string view, string texts)> printed = new Dictionary<AY_UIView, (string, string)>();
    static readonly Dictionary<AY_UIView, (string view, string texts, int since)> seen = new Dictionary<AY_UIView, (string, string, int)>();
    static string gui = "", shownMessage = "";

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) {
            Engine.RunFrame();
            int frame = Time.frameCount;
            AY_UIView[] open = UnityEngine.Object.FindObjectsOfType<AY_UIView>();
            // a view that goes with texts not yet printed is printed as last seen; one that shows again is printed again
            foreach (AY_UIView view in seen.Keys.Where(v => !open.Contains(v)).ToList()) {
                if (seen[view].texts != printed.GetValueOrDefault(view).texts) Print(view, seen[view].view, frame);
                seen.Remove(view);
                printed.Remove(view);
            }
            foreach (AY_UIView view in open) {
                // a view is printed with its own texts and the buttons it shows once these have stood for 0.25 s while it takes
                // taps (not while it enters or leaves, or is under a dialog), and again when they change
                string texts = string.Concat(view.GetComponentsInChildren<Text>().Where(t => !string.IsNullOrEmpty(t.text) && t.GetComponentInParent<AY_UIView>() == view)
                    .Select(t => "\n    " + t.name + ": " + t.text));
                string now = texts + "\n    buttons: " + string.Join(" ", Actions.Shown(view));
                if (!seen.TryGetValue(view, out var last) || last.view != now) { seen[view] = (now, texts, frame); continue; }
                if (frame - last.since < 5 || printed.GetValueOrDefault(view).view == now || Actions.Reach(view.transform, view.name) != null) continue;
                printed[view] = (now, texts);
                Print(view, now, frame);
            }
            // a message is printed as it shows; the same text again once no message bar was showing
            string[] messages = UnityEngine.Object.FindObjectsOfType<HintMessage>().Where(m => m.MessageBar.activeInHierarchy && m.Message.text != "").Select(m => m.Message.text).ToArray();
            foreach (string text in messages.Where(t => t != shownMessage)) Console.WriteLine("[frame " + frame + "] message: " + text);
            shownMessage = messages.LastOrDefault() ?? "";
            string drawn = string.Join("\n    ", GUI.drawn);
            if (drawn != gui && GUI.drawn.Count > 0) Console.WriteLine("[frame " + frame + "] gui\n    " + drawn);
            gui = drawn;
        }
    }

    static void Print(AY_UIView view, string texts, int frame)
    {
        Console.WriteLine("[frame " + frame + "] " + (view is AY_ScreenView ? "screen " : view is AY_DialogView ? "dialog " : "view ") + view.name + texts);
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
