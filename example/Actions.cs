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
    // The frames that an action runs between its touches; the start runs them through its printing loop.
    public static Action<int> RunFrames = Engine.RunFrames;

    // One action line: "tap btn_X [N]", "item N", "swipe 00 01 ...", "type Field text", "back", "press Label", "slide N value", "wait N".
    public static string Do(string line)
    {
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0]) {
            case "tap": return TapTimes(arg.Split(' '));
            case "item": return TapItem(int.Parse(arg));
            case "swipe": return Swipe(Core(), arg.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            case "type": string[] field = arg.Split(' ', 2); return Type(field[0], field.Length > 1 ? field[1] : "");
            case "back": Input.PressKey(KeyCode.Escape); return "back key";
            case "press": GUI.Press(arg); return "pressed " + arg;
            case "slide": string[] slider = arg.Split(' '); GUI.Slide(int.Parse(slider[0]), float.Parse(slider[1], System.Globalization.CultureInfo.InvariantCulture)); return "slid slider " + arg;
            case "wait": RunFrames(int.Parse(arg)); return "waited " + arg + " frames";
            default: return "unknown action: " + line;
        }
    }

    // "btn_X N": N taps, 8 frames (0.4 s) apart, past the 0.3 s that a tapped view takes no tap.
    static string TapTimes(string[] words)
    {
        int times = words.Length > 1 ? int.Parse(words[1]) : 1;
        string done = "";
        for (int i = 0; i < times; i++) {
            if (i > 0) RunFrames(8);
            done = Tap(words[0]);
        }
        return times > 1 ? done + " (" + times + " times)" : done;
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
        return TopViews().Select(v => Object(v, name)).FirstOrDefault(t => t != null);
    }

    // The object of that name on the view, shown or not.
    static Transform Object(AY_UIView view, string name)
    {
        return view.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == name);
    }

    // The dialog on top: the view manager's open dialog, else one that the current screen shows on itself.
    static AY_UIView TopDialog()
    {
        AY_ViewManager views = AY_ViewManager.main;
        if (views.GetDialogCount() > 0) return (AY_UIView)views.GetCurrScreenOrDialog();
        return views.GetCurrScreen().GetComponentsInChildren<AY_DialogView>().LastOrDefault();
    }

    // A finger reaches what is shown, takes raycasts and is not under a dialog; a button also needs to be interactable.
    // Returns null when it does, else why not.
    public static string Reach(Transform target, string name)
    {
        if (!target.gameObject.activeInHierarchy) return name + " is not shown";
        AY_UIView top = TopDialog();
        bool onTop = top == null;
        for (Transform t = target; t != null; t = t.parent) {
            if (t.GetComponent<CanvasGroup>() != null && !t.GetComponent<CanvasGroup>().blocksRaycasts) return name + " takes no tap";
            onTop |= top != null && t == top.transform;
        }
        if (!onTop) return name + " is under " + top.name;
        Selectable selectable = target.GetComponent<Selectable>();
        return selectable != null && !selectable.IsInteractable() ? name + " is not interactable" : null;
    }

    public static string Tap(string button)
    {
        AY_UIView view = TopViews().FirstOrDefault(v => Buttons(v).ContainsKey(button) || Object(v, button) != null);
        return view == null ? "no button " + button : Tap(view, button);
    }

    // Taps the button of that name on the view: the button's object, where the view has one, gets a finger's click,
    // which runs the view's action for it; a button that has no object of its own on the view runs the action.
    public static string Tap(AY_UIView view, string button)
    {
        Transform found = Object(view, button);
        string refused = Reach(found ?? view.transform, button);
        if (refused != null) return refused;
        if (found != null) ExecuteEvents.Execute(found.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        else Buttons(view)[button]();
        return "tapped " + button + " on " + view.name;
    }

    // The buttons that the view shows: its actions' buttons and its button and toggle objects that a finger reaches.
    public static IEnumerable<string> Shown(AY_UIView view)
    {
        IEnumerable<string> objects = view.GetComponentsInChildren<Selectable>().Where(b => (b is Button || b is AY_Toggle) && b.GetComponentInParent<AY_UIView>() == view).Select(b => b.name);
        return Buttons(view).Keys.Concat(objects).Distinct().Where(b => b != "btn_AndroidBack" && Reach(Object(view, b) ?? view.transform, b) == null);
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
        RunFrames(5);
        GameObject item = grid.ItemToView(grid.GetItem(index)).gameObject;
        string refused = Reach(item.transform, "item " + index);
        if (refused != null) return refused;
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
        string refused = Reach(core.transform, "the board");
        if (refused != null) return refused;
        Input.SetMouseButton(0, true);
        for (int i = 0; i < cells.Length; i++) {
            CharButton button = core.FindCharBtn(cells[i][0] - '0', cells[i][1] - '0');
            if (i == 0) ExecuteEvents.Execute(button.ClickArea.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            else ExecuteEvents.Execute(button.HoverArea.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        }
        Input.SetMouseButton(0, false);
        RunFrames(1);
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
