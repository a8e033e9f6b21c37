/*
 * Second test screen with a single Back button. The button returns to ScreenSimple using the back
 * transition, then hides itself until OnInit resets the flag.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;

public class ScreenSimple2 : AY_ScreenView
{
    private bool drawgui = true;

    public override void OnInit()
    {
        base.OnInit();
        drawgui = true;
    }

    private void OnHh()
    {

    }

    private void OnHhh()
    {

    }

    private void OnGUI()
    {
        if (drawgui)
        {
            if (GUILayout.Button("Back"))
            {
                viewManager.GotoScreen("ScreenSimple", AY_Tween.Hash("name", SCREEN_BACK));
                drawgui = false;
            }
        }
    }
}
