/*
 * Draws an immediate-mode button, one fifteenth of the screen height tall, that opens
 * "SwipeDialog" through AY_ViewManager.main.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;

public class TestDialog : MonoBehaviour
{
    void OnGUI()
    {
        GUILayout.BeginVertical();
        if (GUILayout.Button("SwipeDialog", GUILayout.Height(Screen.height / 15)))
        {
            AY_ViewManager.main.PopupDialogByDef("SwipeDialog", null);
        }

        GUILayout.EndVertical();
    }
}
