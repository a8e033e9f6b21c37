/*
 * Fills a pack entry in a grid list from a GridItem. A caption of "coming soon", in any letter
 * case, hides every child of the first child except one named GridView. It then adds a placeholder
 * from m_lastItemPrefab as that child's first sibling. Other items carry a Hashtable with the
 * pack, an integer progressState and a progress value. progressState 1 shows the progress text in
 * place of the arrow, and progressState also picks the arrow sprite.
 */
using System.Collections;

using static SYVORIX.AY_GridView;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

using RalbeVex;
using RalbeVex.Utils;

public class PackItemView : AY_GridItemViewBase {

    [SerializeField] Image m_IconImage;
    [SerializeField] Text m_IconText;
    [SerializeField] string m_IconTextField;
    [SerializeField] Text m_CaptionText;
    [SerializeField] Text m_DescText;
    [SerializeField] Text m_ProgressText;
    [SerializeField] Image m_ArrowImage;
    [SerializeField] Sprite[] m_ArrowSprites = new Sprite[3];
    //level 本地最后一项
    [SerializeField] GameObject m_lastItemPrefab;

    protected override void OnCommitData(GridItem item) {

        base.OnCommitData(item);

        interactable = item.interactable;
        if (item.caption.ToLower() == "coming soon") {

            Transform trans = transform.GetChild(0);

            Transform child;
            for (int i = 0; i < trans.childCount; i++) {
                child = trans.GetChild(i);
                if (child.name != "GridView") {
                    child.gameObject.SetActive(false);
                }
            }

            GameObject lastItem = Instantiate<GameObject>(m_lastItemPrefab);
            lastItem.name = "ComingSoon";
            lastItem.SetParentAndAlign(trans.gameObject);
            lastItem.transform.SetSiblingIndex(0);

        } else {
            Hashtable data = item.args as Hashtable;
            PackInfo packInfo = data["pack"] as PackInfo;
            // Direct unboxing cast, so progressState must be stored as an int; it indexes
            // m_ArrowSprites, which defaults to three entries (0 to 2).
            int progressState = (int)data["progressState"];
            string progress = data["progress"].ToString();

            if (m_IconImage != null ) {
                m_IconImage.sprite = item.icon;
                m_IconImage.SetNativeSize();
            }
            if (m_IconText != null && !string.IsNullOrEmpty(m_IconTextField)) {
                // m_IconTextField names the key looked up in the pack's specTitles.
                m_IconText.text = packInfo.specTitles[m_IconTextField];
            }

            if (m_ProgressText != null) {
                if (progressState == 1) {
                    m_ArrowImage.gameObject.SetActive(false);
                    m_ProgressText.gameObject.SetActive(true);
                    m_ProgressText.text = progress;
                } else {
                    m_ArrowImage.gameObject.SetActive(true);
                    m_ProgressText.gameObject.SetActive(false);
                }
            }

            m_CaptionText.text = item.caption;
            m_DescText.text = item.desc;
            // The sprite is set whether or not the arrow is visible.
            m_ArrowImage.sprite = m_ArrowSprites[progressState];
            m_ArrowImage.SetNativeSize();
        }

    }

}
