/*
 * Start screen of the view test. Its buttons move forward to ScreenSimple2 or the audio test, or
 * pop up DialogSimple, each with a named transition. Leaving hides the buttons until OnInit runs
 * again, while opening the dialog keeps them visible.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;


/// <summary>
/// SimpleScreen for view test.
/// </summary>
public class ScreenSimple : AY_ScreenView
{
    private bool drawgui = true;

    public override void OnInit()
    {
        base.OnInit();
        drawgui = true;
    }

    void OnGUI()
    {
        if (drawgui)
        {
            if (GUILayout.Button("Goto Screen"))
            {
                viewManager.GotoScreen("ScreenSimple2", AY_Tween.Hash("name", SCREEN_FORWARD));
                // Once hidden, the button cannot start a second transition.
                drawgui = false;
            }
            if (GUILayout.Button("Popup Dialog"))
            {
                viewManager.PopupDialog("DialogSimple", AY_Tween.Hash("name", DIALOG_OPEN));
            }
            if (GUILayout.Button("Audio Manager Test"))
            {
                viewManager.GotoScreen("ScreenAudioTest", AY_Tween.Hash("name", SCREEN_FORWARD));
                drawgui = false;
            }
        }
    }
}
