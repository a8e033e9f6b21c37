/*
 * Passes "enter" or "exit", in any letter case, to the item animations of the sibling AY_GridView.
 * Other names do nothing.
 */
using System;
using UnityEngine;
using SYVORIX;

[RequireComponent (typeof(AY_GridView))]
public class GridViewEffect : MonoBehaviour, SYVORIX.UIFrame.IAY_AnimClip
{
	public void Play (string animName)
	{
		AY_GridView gv = GetComponent<AY_GridView> ();
		if (gv != null) {
			if (animName.ToLower () == "enter") {
				gv.PlayItemsEnterAnim ();
			} else if (animName.ToLower () == "exit") {
				gv.PlayItemsExitAnim ();
			}
		}
	}
}
