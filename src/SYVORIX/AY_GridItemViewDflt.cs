/*
 * Item view that AY_GridView gives an item object with none of its own: it shows the item's caption
 * in the object's text and follows the item's interactable state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYVORIX {
	public class AY_GridItemViewDflt: AY_GridView.AY_GridItemViewBase {
		protected override void OnCommitData(AY_GridView.GridItem item) {
			base.OnCommitData(item);

			interactable = item.interactable;
			Text captionText = gameObject.GetComponentInChildren<Text>();
			if (captionText != null) {
				captionText.text = item.caption;
			}
		}
	}
}
