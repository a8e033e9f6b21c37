/*
 * Paged dialog with previous and next arrow buttons driven by a P_ScrollCenterOnItem scroller. The
 * arrows start hidden on load, and their interactable state follows the current page.
 */
using UnityEngine;
using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// 可翻页的对话框。
/// </summary>
public class StackDialog : AY_DialogView {
    /// <summary>
    /// 预加载StreamAsset贴图。
    /// </summary>
    [SerializeField]
    bool m_PreloadStreamAsset;

    [SerializeField]
    Button m_PrevBtn;
    [SerializeField]
    Button m_NextBtn;
    P_ScrollCenterOnItem scroller;

    public override void OnLoad(object args) {
        base.OnLoad(args);
        AY_ViewUtil.TransformFullParent(rectTransform);
        m_PrevBtn.gameObject.SetActive(false);
        m_NextBtn.gameObject.SetActive(false);
        // Preloading also covers loaders on inactive children.
        if (m_PreloadStreamAsset) {
            StreamTextureLoader[] loaders = GetComponentsInChildren<StreamTextureLoader>(true);
            foreach (var loader in loaders) {
                loader.Load();
            }
        }
    }

    /// <summary>
    /// The first page disables prev, the last page disables next, and other pages enable both. With
    /// three pages, index 2 leaves only prev interactable.
    /// </summary>
    void UpdateArrowBtnEnabled() {
        if (scroller.GetCurrIndex() <= 0) {
            m_PrevBtn.interactable = false;
            m_NextBtn.interactable = true;
        }
        else if (scroller.GetCurrIndex() >= (scroller.GetItemCount() - 1)) {
            m_PrevBtn.interactable = true;
            m_NextBtn.interactable = false;
        }
        else {
            m_PrevBtn.interactable = true;
            m_NextBtn.interactable = true;
        }
    }

    /// <summary>
    /// Direction strings other than "prev" or "next" only refresh the arrow states.
    /// </summary>
    void OnArrowBtnClick(string direction) {
        if (direction == "prev") {
            scroller.DoChange(scroller.GetCurrIndex() - 1);
        }
        else if (direction == "next") {
            scroller.DoChange(scroller.GetCurrIndex() + 1);
        }
        UpdateArrowBtnEnabled();
    }
}
