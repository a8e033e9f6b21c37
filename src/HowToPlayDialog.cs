/*
 * How-to-play dialog that stretches over its parent and hides both arrow buttons on load. When
 * m_PreloadStreamAsset is set, it also tells every StreamTextureLoader beneath it, inactive ones
 * included, to load. The arrow logic moves a scroller one item at a time.
 */
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class HowToPlayDialog : AY_DialogView
{
	[SerializeField] private bool m_PreloadStreamAsset;
	[SerializeField] private Button m_PrevBtn;
	[SerializeField] private Button m_NextBtn;

	private P_ScrollCenterOnItem scroller;

	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		AY_ViewUtil.TransformFullParent(rectTransform);
		m_PrevBtn.gameObject.SetActive(false);
		m_NextBtn.gameObject.SetActive(false);
		if (m_PreloadStreamAsset) {
			StreamTextureLoader[] loaders = GetComponentsInChildren<StreamTextureLoader>(true);
			foreach (StreamTextureLoader loader in loaders) {
				loader.Load();
			}
		}
	}

	private void UpdateArrowBtnEnabled()
	{
		// The first item disables Prev and the last disables Next. With a single item the first
		// check wins, so Next stays enabled.
		if (scroller.GetCurrIndex() <= 0) {
			m_PrevBtn.interactable = false;
			m_NextBtn.interactable = true;
		} else if (scroller.GetCurrIndex() >= scroller.GetItemCount() - 1) {
			m_PrevBtn.interactable = true;
			m_NextBtn.interactable = false;
		} else {
			m_PrevBtn.interactable = true;
			m_NextBtn.interactable = true;
		}
	}

	private void OnArrowBtnClick(string btnName)
	{
		if (btnName == "prev") {
			scroller.DoChange(scroller.GetCurrIndex() - 1);
		} else if (btnName == "next") {
			scroller.DoChange(scroller.GetCurrIndex() + 1);
		}
		UpdateArrowBtnEnabled();
	}
}
