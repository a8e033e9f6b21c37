/*
 * Renders one pack board row: a titled panel that hosts its own inner AY_GridView of pack entries,
 * or a "coming soon" banner when the caption says so. OnCommitData either fills the inner grid
 * from the item's Hashtable array or swaps the panel's children for a generated banner image. It
 * then flags a remeasure and marks the layout dirty. The class also serves as an ILayoutElement,
 * so layout groups read its size from a cached MeasureSize result. Clicks on inner entries are
 * forwarded, with this row's own index, to the enclosing PackWithBoardScreen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SYVORIX;
using static SYVORIX.AY_GridView;

/// <summary>
/// 关卡包视项。
/// </summary>
public class PackBoardItemView : AY_GridItemViewBase, ILayoutElement, ILayoutIgnorer {
    [SerializeField]
    AY_GridView m_GridView;

    /// <summary>
    /// 标题。
    /// </summary>
    [SerializeField]
    Text m_TitleText;
    
    /// <summary>
    /// 阴影尺寸。
    /// </summary>
    [SerializeField]
    Vector2 m_ShadowSize = Vector2.zero;

    /// <summary>
    /// 标题尺寸。
    /// </summary>
    [SerializeField]
    Vector2 m_TitleSize = Vector2.zero;

    /// <summary>
    /// COMING SOON 图片。
    /// </summary>
    [SerializeField]
    Sprite m_ComingSprite;

    /// <summary>
    /// Filled on first access through packScreen, which searches the parent hierarchy.
    /// </summary>
    PackWithBoardScreen _packScreen;

    PackWithBoardScreen packScreen {
        get {
            if (_packScreen == null) {
                _packScreen = GetComponentInParent<PackWithBoardScreen>();
            }
            return _packScreen;
        }
    }

    /// <summary>
    /// The inner grid is initialised before the layout is marked dirty and before the click
    /// listener is attached.
    /// </summary>
    void Start() {
        m_GridView.Init();
        SetDirty();
        m_GridView.onItemPointerClick.AddListener(OnGridItemClick);
    }

    /// <summary>
    /// Width is always 960. A "coming soon" row takes its height from the banner sprite's rect; any
    /// other row adds inner padding, entry rows, title and shadow.
    /// </summary>
    public override Vector2 MeasureSize(GridItem item) {
        // The comparison ignores case, so "Coming Soon" and "COMING SOON" both select the banner.
        if (item.caption.ToLower() == "coming soon") {
            return new Vector2(960, m_ComingSprite.rect.height);
        }
        else {
            // Empty or missing args contribute only the padding.
            float measuredHeight = m_GridView.padding.top + m_GridView.padding.bottom;
            Hashtable[] itemArgus = item.args as Hashtable[];
            if (itemArgus != null && itemArgus.Length > 0) {
                // n entries have n−1 gaps, so one spacing is subtracted. With padding 20+20, three
                // entries of height 200 and spacing 10, this gives 40 + 3×210 − 10 = 660, before
                // m_TitleSize.y and m_ShadowSize.y are added.
                measuredHeight += itemArgus.Length * (m_GridView.itemSize.y + m_GridView.spacing.y) - m_GridView.spacing.y;
            }
            return new Vector2(960, m_ShadowSize.y + m_TitleSize.y + measuredHeight);
        }
    }

    protected override void OnCommitData(GridItem item) {
        base.OnCommitData(item);

        if (item.caption.ToLower() == "coming soon") {
            //这里需要将所有兄弟节点，除了m_GridView.transform，其他的都禁用掉。
            var view = transform.GetChild(0);
            // Children are kept by matching the object name "GridView", not by reference to
            // m_GridView.
            for (int i = 0; i < view.childCount; i++) {
                var v = view.GetChild(i);
                if (v.name != "GridView") {
                    v.gameObject.SetActive(false);
                }
            }

            //构建ComingSoon图标。
            GameObject go = new GameObject("Coming soon");
            // The banner sits at the local origin of the first child with unit scale and takes the
            // sprite's native size.
            go.transform.SetParent(view);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            Image img = go.AddComponent<Image>();
            img.sprite = m_ComingSprite;
            img.SetNativeSize();
        }
        else {
            m_TitleText.text = item.caption;
            Color color = m_TitleText.color;
            // Non-interactable packs dim their title to 25% opacity.
            color.a = item.interactable ? 1F : 0.25F;
            m_TitleText.color = color;

            Hashtable[] itemArgus = item.args as Hashtable[];
            // Each entry Hashtable must supply "packInfo", "process", "icon" and "interactable".
            // Only the progress value and the pack's level count go on as the inner item's data.
            for (int i = 0; i < itemArgus.Length; i++) {
                var argu = itemArgus[i];
                var packInfo = argu["packInfo"] as PackInfo;
                var data = new Hashtable();
                data["process"] = argu["process"];
                data["levelCount"] = packInfo.levelCount;

                m_GridView.AddItem(packInfo.title, argu["icon"] as Sprite, null, (bool)argu["interactable"], data);
            }
        }

        // New data invalidates the cached size, so the next layout query recomputes it.
        requestRemeasure = true;
        SetDirty();
    }

    bool requestRemeasure = true;
    Vector2 _measuredSize = Vector2.zero;

    /// <summary>
    /// Runs MeasureSize only when a remeasure is flagged and otherwise returns the cached size. The
    /// min and preferred sizes all go through here.
    /// </summary>
    public Vector2 GetMeasuredSize() {
        if (requestRemeasure) {
            _measuredSize = MeasureSize(data);
            requestRemeasure = false;
        }
        return _measuredSize;
    }

    /// <summary>
    /// Passes this row's index and the clicked inner entry's index.
    /// </summary>
    void OnGridItemClick(GridItem item) {
        packScreen.OnPackItemClick(data.itemIndex, item.itemIndex);
    }

    bool _ignoreLayout;

    #region ILayoutElement implementation
    
    /// <summary>
    /// Sizes are measured lazily in GetMeasuredSize, so these per-axis steps do nothing.
    /// </summary>
    public void CalculateLayoutInputHorizontal() { }
    public void CalculateLayoutInputVertical() { }

    /// <summary>
    /// Rebuild requests are skipped while the component or its object is inactive.
    /// </summary>
    void SetDirty () {
        if (enabled && isActiveAndEnabled && gameObject.activeInHierarchy) {
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    public virtual bool ignoreLayout {
        get {
            return _ignoreLayout;
        }
        set {
            if (_ignoreLayout != value) {
                _ignoreLayout = value;
                SetDirty();
            }
        }
    }

    /// <summary>
    /// A negative flexible size tells Unity's layout system that this element takes no flexible
    /// share.
    /// </summary>
    public float flexibleHeight {
        get {
            return -1F;
        }
    }

    public float flexibleWidth {
        get {
            return -1F;
        }
    }

    /// <summary>
    /// Priority 1 makes these values take precedence over priority-0 layout elements on the same
    /// object, such as Image or Text.
    /// </summary>
    public int layoutPriority {
        get {
            return 1;
        }
    }

    public float minHeight {
        get {
            return GetMeasuredSize().y;
        }
    }

    public float minWidth {
        get {
            return GetMeasuredSize().x;
        }
    }

    /// <summary>
    /// Preferred size equals the minimum, so with no flexible share the row keeps its measured
    /// size.
    /// </summary>
    public float preferredHeight {
        get {
            return minHeight;
        }
    }

    public float preferredWidth {
        get {
            return minWidth;
        }
    }

    #endregion
}
