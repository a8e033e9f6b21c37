// The player's actions, as the start takes them from its input: taps on a view's buttons and on grid items, swipes
// across the board's letters, typing, the back key and the IMGUI buttons. Each reaches the game as the engine's
// input would, and returns what it did.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SYVORIX;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Actions
{
    // One action line: "tap btn_X", "item N", "swipe 00 01 ...", "type Field text", "back", "press Label", "slide N value", "wait N".
    public static string Do(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0]) {
            case "tap": return Tap(arg);
            case "item": return TapItem(int.Parse(arg));
            case "swipe": return Swipe(Core(), arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            case "type": string[] field = arg.Split(' ', 2); return Type(field[0], field.Length > 1 ? field[1] : "");
            case "back": Input.PressKey(KeyCode.Escape); return "back key";
            case "press": GUI.Press(arg); return "pressed " + arg;
            case "slide": string[] slider = arg.Split(' '); GUI.Slide(int.Parse(slider[0]), float.Parse(slider[1], System.Globalization.CultureInfo.InvariantCulture)); return "slid slider " + arg;
            case "wait": Engine.RunFrames(int.Parse(arg)); return "waited " + arg + " frames";
            default: return "unknown action: " + line;
        }
    }

    // The views on top, nearest first: the open dialog, else the current screen's views from the innermost.
    static IEnumerable<AY_UIView> TopViews()
    {
        AY_ViewManager views = AY_ViewManager.main;
        if (views.GetDialogCount() > 0) return new[] { (AY_UIView)views.GetCurrScreenOrDialog() };
        return views.GetCurrScreen().GetComponentsInChildren<AY_UIView>().Reverse();
    }

    // The object of that name on the top views.
    static Transform Find(string name)
    {
        return TopViews().SelectMany(v => v.GetComponentsInChildren<Transform>()).FirstOrDefault(t => t.name == name);
    }

    public static string Tap(string button)
    {
        AY_UIView view = TopViews().FirstOrDefault(v => Buttons(v).ContainsKey(button));
        if (view != null) {
            Tap(view, button);
            return "tapped " + button + " on " + view.name;
        }
        Transform found = Find(button);
        if (found == null) return "no button " + button;
        ExecuteEvents.Execute(found.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        return "tapped " + button;
    }

    // Presses the button of that name on the view, as its AY_Button does through the view's button actions.
    public static void Tap(AY_UIView view, string button)
    {
        Buttons(view)[button]();
    }

    static Dictionary<string, Action> Buttons(AY_UIView view)
    {
        return (Dictionary<string, Action>)typeof(AY_UIView).GetField("BtnActions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
    }

    // Taps item N (from 0) of the current screen's grid, scrolled into view first.
    public static string TapItem(int index)
    {
        AY_GridView grid = AY_ViewManager.main.GetCurrScreen().GetComponentInChildren<AY_GridView>();
        if (grid == null || index < 0 || index >= grid.itemCount) return "no grid item " + index;
        grid.ScrollTo(index);
        Engine.RunFrames(5);
        GameObject item = grid.ItemToView(grid.GetItem(index)).gameObject;
        // a finger reaches only what takes raycasts
        for (Transform t = item.transform; t != null; t = t.parent)
            if (t.GetComponent<CanvasGroup>() != null && !t.GetComponent<CanvasGroup>().blocksRaycasts) return "item " + index + " takes no tap";
        ExecuteEvents.Execute(item, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        return "tapped item " + index;
    }

    public static CoreController Core()
    {
        return AY_ViewManager.main.GetCurrScreen().GetComponentsInChildren<CoreController>(true).FirstOrDefault();
    }

    // A finger goes down on the first letter ("row column"), slides over the next ones and lifts; the release is seen in the next frame.
    public static string Swipe(CoreController core, params string[] cells)
    {
        if (core == null) return "no board";
        Input.SetMouseButton(0, true);
        for (int i = 0; i < cells.Length; i++) {
            CharButton button = core.FindCharBtn(cells[i][0] - '0', cells[i][1] - '0');
            if (i == 0) ExecuteEvents.Execute(button.ClickArea.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            else ExecuteEvents.Execute(button.HoverArea.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }
        Input.SetMouseButton(0, false);
        Engine.RunFrame();
        return "swiped " + string.Join(" ", cells);
    }

    // Types into the input field of that name on the top view: an InputField takes the text, a SimpleInput its keyboard's.
    public static string Type(string name, string text)
    {
        Transform found = Find(name);
        InputField field = found != null ? found.GetComponent<InputField>() : null;
        SimpleInput simple = found != null ? found.GetComponent<SimpleInput>() : null;
        if (field != null) field.text = text;
        else if (simple != null) {
            if (simple.keyboard == null) ExecuteEvents.Execute(simple.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            simple.keyboard.text = text;
        } else return "no input field " + name;
        return "typed " + text + " into " + name;
    }
}
