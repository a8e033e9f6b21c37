/*
 * Full-parent message view that shows the given text and, three seconds later, invokes
 * onAnimComplete with its view name.
 */
using System.Collections;

using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class StuckMessage : AY_MessageView {

	public Text Message;
	float delay = 3f;

	public override void OnInit () {
		AY_ViewUtil.TransformFullParent (rectTransform);
		base.OnInit ();
	}

	public override void Show(string msg, string title = null, object args = null) {
		Message.text = msg;
		StartCoroutine (DoShow ());
	}

	IEnumerator DoShow() {
		yield return new WaitForSeconds (delay);
		onAnimComplete.Invoke (viewName);
	}
}
