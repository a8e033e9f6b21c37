/*
 * Shows timings for opening a view on screen. Other code writes the static start and end stamps
 * for the load, instantiate, init and enter stages, and each duration property subtracts one pair.
 * Because the fields are static, every instance shows the same last-written values. The labels
 * draw only while ifShow is set.
 */
using UnityEngine;

public class TestInsTime : MonoBehaviour
{
    public bool ifShow = false;

    public static string ViewName;
    public static float StartAddLoad = 0f;
    public static float EndAddLoad = 0f;
    public static float StartAddInstatntiate = 0f;
    public static float EndAddInstatntiate = 0f;
    public static float OnInitBegin = 0f;
    public static float OnInitEnd = 0f;
    public static float StartOnEnterBegin = 0f;
    public static float StartOnEnterExit = 0f;

    /// <summary>
    /// Each duration is end minus start. For example, a start of 1.2 and an end of 1.5 give 0.3,
    /// and a pair still at zero gives 0.
    /// </summary>
    public static float LoadTime { get { return EndAddLoad - StartAddLoad; } }
    public static float InstatntiateTime { get { return EndAddInstatntiate - StartAddInstatntiate; } }
    public static float OnInitTime { get { return OnInitEnd - OnInitBegin; } }
    public static float OnEnterTime { get { return StartOnEnterExit - StartOnEnterBegin; } }

    private void OnGUI()
    {
        GUI.color = Color.red;
        if (ifShow)
        {
            GUILayout.Label("Open view name : " + ViewName);

            GUILayout.Label("StartAddLoad : " + StartAddLoad);
            GUILayout.Label("EndAddLoad : " + EndAddLoad);
            GUILayout.Label("LoadTime : " + LoadTime);

            GUILayout.Label("StartAddInstatntiate : " + StartAddInstatntiate);
            GUILayout.Label("EndAddInstatntiate : " + EndAddInstatntiate);
            GUILayout.Label("InstatntiateTime : " + InstatntiateTime);

            GUILayout.Label("OnInitBegin : " + OnInitBegin);
            GUILayout.Label("OnInitEnd : " + OnInitEnd);
            GUILayout.Label("OnInitTime : " + OnInitTime);

            GUILayout.Label("StartOnEnterBegin : " + StartOnEnterBegin);
            GUILayout.Label("StartOnEnterExit : " + StartOnEnterExit);
            GUILayout.Label("OnEnterTime : " + OnEnterTime);
        }
    }
}
