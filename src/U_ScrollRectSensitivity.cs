/*
 * Lets a tap on a button inside a scroll view still count as a click. When a drag ends having
 * moved under 25 units, with scroll speed below 300 at both the start and the end, the selected
 * AY_Button gets the click and is then cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SYVORIX;

public class U_ScrollRectSensitivity : ScrollRect
{
	private Vector3 mPos;

	private float beginSpeed;

	private float endSpeed;

	private float maxDistance = 25f;

	public override void OnBeginDrag (PointerEventData eventData)
	{
		mPos = content.transform.localPosition;

		beginSpeed = velocity.magnitude;

		base.OnBeginDrag (eventData);
	}

	public override void OnEndDrag (PointerEventData eventData)
	{
		float moveDis = Vector2.Distance (mPos, content.transform.localPosition);

		endSpeed = velocity.magnitude;

		if (moveDis < maxDistance && beginSpeed < 300f && endSpeed < 300f 
			&& AY_Button.SelectedButton != null) {
			AY_Button.SelectedButton.OnPointerClick(eventData);
			AY_Button.SelectedButton = null;
		}

		base.OnEndDrag (eventData);
	}
}
