/*
 * Fills a pack row drawn on a board background, setting caption and icon every time. A process of
 * -1 shows neither progress element, -2 shows only the arrow, and any other value shows
 * "process/levelCount", such as 3/10. The row at the last index gets m_LastItemSprite as a sliced
 * background and no separator line. Non-interactable rows are drawn at 0.25 alpha.
 */
using System.Collections;
using RalbeVex;
using static SYVORIX.AY_GridView;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

public class PackItemViewWithBoard : AY_GridItemViewBase {

    [SerializeField] Image m_BackImage;
    [SerializeField] Image m_IconImage;
    [SerializeField] Text m_TitleText;
    [SerializeField] Text m_ProcessText;
    [SerializeField] Image m_ArrowImage;
    [SerializeField] GameObject m_LineGo;

    [SerializeField] Sprite m_LastItemSprite;

    protected override void OnCommitData(GridItem item) {
        base.OnCommitData(item);
        interactable = item.interactable;
        m_TitleText.text = item.caption;
        m_IconImage.sprite = item.icon;
        m_ArrowImage.gameObject.SetActive(false);
        m_ProcessText.gameObject.SetActive(false);
        Hashtable data = item.args as Hashtable;
        // Both values must be stored as boxed ints for these casts.
        int process = (int)data["process"];
        int levelCount = (int)data["levelCount"];
        if (process != -1) {
            if (process == -2) {
                m_ArrowImage.gameObject.SetActive(true);
            } else {
                m_ProcessText.gameObject.SetActive(true);
                m_ProcessText.text = process + "/" + levelCount;
            }
        }

        if (item.itemIndex >= item.owner.itemCount - 1) {
            m_BackImage.sprite = m_LastItemSprite;
            m_BackImage.type = Image.Type.Sliced;
            m_LineGo.SetActive(false);
        }
    }

    protected override float noninteractableAlpha {
        get { return 0.25f; }
    }
}
