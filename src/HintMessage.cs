/*
 * Displays a sliding hint. Show turns the bar on, sets its text and starts DoEffect, which waits
 * 0.6 seconds and moves the view 200 units down over 0.3 seconds. It then holds for delay (2
 * seconds), moves the view back and, 0.2 seconds later, reports completion through onAnimComplete
 * with viewName. The title and args parameters are not used.
 */
using System.Collections;

using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class HintMessage : AY_MessageView {

	public GameObject MessageBar;
    public Text Message;
	public TweenPosition mEffect;
    float delay = 2f;

    public override void OnInit () {

		AY_ViewUtil.TransformFullParent (rectTransform);
		base.OnInit ();
        MessageBar.SetActive(false);
	}

    public override void Show(string msg, string title = null, object args = null) {
        MessageBar.SetActive(true);
		Message.text = msg;
		StartCoroutine (DoEffect ());
	}

	IEnumerator DoEffect() {
		Vector3 curPos = transform.localPosition;
		Vector3 toPos = curPos + new Vector3(0f, -200f, 0f);
		yield return new WaitForSeconds (0.6f);
		AY_Tween.MoveTo (transform.gameObject, AY_Tween.Hash("position", toPos, "time", 0.3f, "islocal", true, "easetype", AY_Tween.EaseType.easeInSine));

        yield return new WaitForSeconds(delay);
        
        AY_Tween.MoveTo(transform.gameObject, AY_Tween.Hash("position", curPos, "time", 0.3f, "islocal", true, "easetype", AY_Tween.EaseType.easeInSine));
        yield return new WaitForSeconds(0.2f);
		onAnimComplete.Invoke (viewName);

	}
}
