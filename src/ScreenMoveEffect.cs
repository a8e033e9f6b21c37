/*
 * Slides the object by one full canvas width or height. Names starting with "to" move it from
 * where it is to the offset spot. Names starting with "from" make it start at the offset spot and
 * return to where it is. The first of Right, Left, Top or Bottom found in the name picks the
 * direction, and m_Duration sets the time.
 */
using System;
using UnityEngine;
using System.Collections;
using SYVORIX;

public class ScreenMoveEffect : MonoBehaviour, SYVORIX.UIFrame.IAY_AnimClip
{
	[SerializeField]
	float m_Duration = 0.3f;

	#region IAY_AnimClip implementation

	public void Play (string animName)
	{
		if (animName.StartsWith ("to")) {
			Canvas cv = GetComponentInParent<Canvas> ();
			Rect rect = cv.GetComponent<RectTransform> ().rect;
			Hashtable ht = AY_Tween.Hash (
				"islocal", true,
				"time", m_Duration, "easetype", AY_Tween.EaseType.easeOutSine);
			// "toRight" on a canvas 1080 wide targets x + 1080. A name containing none of the four
			// words adds neither x nor y to the hash.
			if (animName.Contains ("Right")) {
				ht ["x"] = transform.localPosition.x + rect.width;
			} else if (animName.Contains ("Left")) {
				ht ["x"] = transform.localPosition.x - rect.width;
			} else if (animName.Contains ("Top")) {
				ht ["y"] = transform.localPosition.y + rect.height;
			} else if (animName.Contains ("Bottom")) {
				ht ["y"] = transform.localPosition.y - rect.height;
			}
			AY_Tween.MoveTo (gameObject, ht);
		} else if (animName.StartsWith ("from")) {
			Canvas cv = GetComponentInParent<Canvas> ();
			Rect rect = cv.GetComponent<RectTransform> ().rect;
			Hashtable ht = AY_Tween.Hash (
				"islocal", true,
				"time", m_Duration, "easetype", AY_Tween.EaseType.easeOutSine);
			// These are the same offsets as above, used here as the starting point, so "fromLeft"
			// enters from one width to the left.
			if (animName.Contains ("Right")) {
				ht ["x"] = transform.localPosition.x + rect.width;
			} else if (animName.Contains ("Left")) {
				ht ["x"] = transform.localPosition.x - rect.width;
			} else if (animName.Contains ("Top")) {
				ht ["y"] = transform.localPosition.y + rect.height;
			} else if (animName.Contains ("Bottom")) {
				ht ["y"] = transform.localPosition.y - rect.height;
			}
			AY_Tween.MoveFrom (gameObject, ht);
		}
	}

	#endregion

}
