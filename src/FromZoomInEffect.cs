/*
 * On start, enlarges the object to 2.5 times its size. After 0.1 s it shrinks back to 1 over 0.4 s
 * with an overshooting ease.
 */
using System.Collections;
using UnityEngine;

public class FromZoomInEffect : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		transform.localScale = new Vector3 (2.5f, 2.5f, 1);
		StartCoroutine (DoEffect ());
	}

	IEnumerator DoEffect ()
	{
		yield return new WaitForSeconds (0.1f);
		AY_Tween.ScaleTo (gameObject, AY_Tween.Hash (
			"x", 1, "y", 1, "time", 0.4f, "easetype", AY_Tween.EaseType.easeOutBack
		));
	}
}
