/*
 * Debug buttons that turn the loading indicator on and off through the static view manager; they
 * are drawn only while ifShow is set.
 */
using UnityEngine;
using SYVORIX.UIFrame;

public class TestLoading : MonoBehaviour {

    public bool ifShow = false;

	void OnGUI(){
        if (ifShow)
        {
            if (GUILayout.Button("Start Loading"))
            {
                AY_ViewManager.SetLoadingHud(true, 8);
            }
            if (GUILayout.Button("Stop Loading"))
            {
                AY_ViewManager.SetLoadingHud(false, 8);
            }
        }
	}
}
