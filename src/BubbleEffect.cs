/*
 * Fades in this object's children one at a time in random order, and each then drifts endlessly to
 * random nearby points. Init must run first: it collects the children into the pending list and
 * gives each one a CanvasGroup at alpha 0. StartEffect drains that list, and StopEffect fades
 * every child back out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BubbleEffect : ISimpleEffect
{
	int count;
	List<GameObject> bubbles;

	public override void Init ()
	{
		bubbles = new List<GameObject> ();
		count = transform.childCount;
		for (int i = 0; i < count; i++) {
			GameObject child = transform.GetChild (i).gameObject;
			bubbles.Add (child);
			CanvasGroup cg = child.AddComponent<CanvasGroup> ();
			cg.alpha = 0;
		}
	}

	void DoEffect (float dur = 0.3f, float perTime = 0.2f)
	{
		if (gameObject.activeSelf) {
			StartCoroutine (Effect (dur, perTime));
		}
	}

	IEnumerator Effect (float dur, float perTime)
	{
		// Spreads the reveals over dur: 0.3 s across 6 bubbles shows one bubble every 0.05 s.
		float interval = dur / count;
		while (bubbles.Count > 0) {
			GameObject bubble = bubbles [Random.Range (0, bubbles.Count)];
			LoopRandomMove (bubble);
			AY_Tween.UGUIFadeTo (bubble, AY_Tween.Hash ("alpha", 1, "time", perTime));
			// Each bubble leaves the list once it is shown, so a second StartEffect without a new
			// Init reveals nothing.
			bubbles.Remove (bubble);
			yield return new WaitForSeconds (interval);
		}
	}

	void LoopRandomMove (GameObject bubble)
	{
		// Each move ends by calling this method again on the same bubble, with a new offset of up
		// to 270 in x and y, so the drift never stops.
		AY_Tween.MoveTo (bubble, AY_Tween.Hash (
			"x", bubble.transform.localPosition.x + Random.Range (-270f, 270f),
			"y", bubble.transform.localPosition.y + Random.Range (-270f, 270f),
			"isLocal", true,
			"time", 2f,
			"easetype", AY_Tween.EaseType.linear,
			"oncompletetarget", gameObject,
			"oncomplete", "LoopRandomMove",
			"oncompleteparams", bubble
		));
	}

	#region implemented abstract members of ISimpleEffect

	public override void StartEffect ()
	{
		DoEffect (0.3f, 0.2f);
	}

	public override void StopEffect ()
	{
		count = transform.childCount;
		for (int i = 0; i < count; i++) {
			GameObject child = transform.GetChild (i).gameObject;
			AY_Tween.UGUIFadeTo (child, AY_Tween.Hash ("alpha", 0, "time", 0.1f));
		}
	}

	#endregion
}
