/*
 * Fills one level cell of a grid view from a committed GridItem: level number, caption, optional
 * description, a progress arrow and a thumbnail. OnCommitData reads the item's Hashtable args and
 * asks LevelThumbnailCreater for the thumbnail, which arrives later through
 * CreateThumbailCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using static SYVORIX.AY_GridView;

/// <summary>
/// 关卡项视图。
/// </summary>
public class LevelItemView : AY_GridItemViewBase {
    /// <summary>
    /// 关卡数。
    /// </summary>
    [SerializeField]
    Text m_LevelNumText;

    /// <summary>
    /// 缩略图。
    /// </summary>
    [SerializeField]
    Image m_ThumbnailImage;

    /// <summary>
    /// 标题。
    /// </summary>
    [SerializeField]
    Text m_CaptionText;

    /// <summary>
    /// 描述语。
    /// </summary>
    [SerializeField]
    Text m_DescText;

    /// <summary>
    /// 箭头显示图。
    /// </summary>
    [SerializeField]
    Image m_ArrowImage;

    /// <summary>
    /// One arrow sprite per progress state. OnCommitData indexes this array with the item's
    /// progressState, so that value must stay within 0 to 2 for the default size of three.
    /// </summary>
    [SerializeField]
    Sprite[] m_ArrowSprites = new Sprite[3];

    [SerializeField]
    bool m_PlayThumbnailAnim;

    /// <summary>
    /// 缩略图加载回调。
    /// </summary>
    /// <param name="sprite"></param>
    void CreateThumbailCallback(Sprite sprite) {
        if (m_ThumbnailImage != null) {
            m_ThumbnailImage.sprite = sprite;
            // Forces opaque white so the fetched sprite is drawn untinted.
            m_ThumbnailImage.color = new Color(1, 1, 1, 1);
    
            // When enabled, the thumbnail pops in: it starts at 30% scale and tweens back to 1
            // over 0.3 seconds on an overshooting easeOutBack curve.
            if (m_PlayThumbnailAnim) {
                m_ThumbnailImage.transform.localScale = new Vector2(0.3F, 0.3F);
                AY_Tween.ScaleTo(m_ThumbnailImage.gameObject, AY_Tween.Hash("time", 0.3F, "islocal", true, "x", 1F, "y", 1F, "easetype", AY_Tween.EaseType.easeOutBack));
            }
        }
    }
    
    protected override void OnCommitData(GridItem item) {
        base.OnCommitData(item);

        interactable = item.interactable;

        //关卡是指关卡索引，不是Section编号。
        if (m_LevelNumText != null) {
            // The shown number is one-based, so itemIndex 0 displays "1".
            m_LevelNumText.text = (item.itemIndex + 1).ToString();
        }
        // The args must be a Hashtable holding a LevelInfo under "level" and an int under
        // "progressState". Unboxing a missing "progressState" throws.
        System.Collections.Hashtable argu = item.args as System.Collections.Hashtable;
        LevelInfo levelInfo = argu["level"] as LevelInfo;
        int progressState = (int)argu["progressState"];
        
        if (m_ThumbnailImage != null) {
            LevelThumbnailCreater.instance.FetchThumbnail(levelInfo.queue, levelInfo.mapSize, true, CreateThumbailCallback);
        }

        // Caption text and arrow image are required here, unlike the null-checked thumbnail, level
        // number and description fields.
        m_CaptionText.text = item.caption;
        if (m_DescText != null) {
            m_DescText.text = item.desc;
        }
        // The sprite is picked by progress state, and SetNativeSize then resizes the arrow to that
        // sprite's own size.
        m_ArrowImage.sprite = m_ArrowSprites[progressState];
        m_ArrowImage.SetNativeSize();
    }
}
