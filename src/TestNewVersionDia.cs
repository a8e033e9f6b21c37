/*
 * Debug button that asks the main view manager to pop up the dialog defined as NewVersionDialog.
 */
using SYVORIX.UIFrame;
using UnityEngine;

public class TestNewVersionDia : MonoBehaviour
{

    public bool ifShow = false;

    void OnGUI()
    {
        if (ifShow)
        {
            if (GUILayout.Button("show NewVersionDia"))
            {
                AY_ViewManager.main.PopupDialogByDef("NewVersionDialog");
            }
        }
    }
}
