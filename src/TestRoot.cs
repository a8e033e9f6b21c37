/*
 * Test view manager that initializes RalbeVex and keeps the three test screens cached rather than
 * destroyed. It then runs Init and opens ScreenSimple.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;


public class TestRoot : AY_ViewManager
{
    private AY_ViewManager viewMgr;

    void Awake()
    {
        AY_RalbeVex.Init();
        immediatelyDestroy = false;
        explicitCacheScreens = "ScreenSimple,ScreenSimple2,ScreenAudioTest";

        Init();

        GotoScreen("ScreenSimple");
    }
}
