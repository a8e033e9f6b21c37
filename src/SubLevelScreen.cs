/*
 * Shows the levels of the pack the player selected as a grid, each item marked done, current or
 * locked, and opens the play screen for a tapped level. OnLoad reads every level's info and picks
 * a scroll position. It then either builds the grid at once or first caches the thumbnails of the
 * levels that will be in view. Update holds back the load-complete event until thumbnailsCached is
 * true, so the view manager waits for that caching. With the enter animation enabled, the grid
 * stays hidden and the screen disabled until PlayItemsAnim, started in OnEnterBegin, reveals it
 * after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;

public class SubLevelScreen : AY_ScreenView {

    LevelMgr levelMgr
    {
        get{return GameApp.levelMgr;}
    }

    Player player
    {
        get{return GameApp.player;}
    }
	[SerializeField]
	private bool m_PlayItemsAnimOnEnter = true;
    [SerializeField]
    private float m_ItemsAnimDelay = 0.3f;

    [SerializeField]
    private AY_GridView m_GridView;
    [SerializeField]
    private bool m_CacheThumbnail;
    /// <summary>
    /// Number of thumbnails cached before the grid is built, capped at the pack's level count.
    /// </summary>
    [SerializeField]
    private int m_InViewItemCount = 9;

    [SerializeField]
    private Image m_PackImage;
    [SerializeField]
    private Text m_TitleText;
    public enum DescContent
    {
        Progress,
        Trace
    }
    [SerializeField]
    private DescContent m_DescContent;

    [SerializeField]
    private string m_PackScreenName = "MainLevelScreen";

    /// <summary>
    /// One entry per level of the pack, in sub-level order (index 0 is sub-level 1).
    /// </summary>
    LevelInfo[] levelsInfo;
    int scrollPos = 0;
    /// <summary>
    /// Set true just before the grid is built when caching is off, and just after it is built when
    /// caching is on.
    /// </summary>
    bool thumbnailsCached = false;

	public override void OnInit () {
        base.OnInit();
        m_GridView.Init();
	}

	public override void OnLoad(object args) {
        base.OnLoad(args);
        if(m_TitleText != null)
        {
            m_TitleText.text = GameApp.levelMgr.GetMainLevelTitle(player.SelectedMainLevel);
        }
        SetPackImage();
        m_GridView.autoItemEnterAnim = false;

        int iPack = player.SelectedMainLevel;
        // SelectedMainLevel is 1-based while packs is 0-based, hence the minus one.
        int countPerPack = levelMgr.packs[iPack - 1].levelCount;

        levelsInfo = new LevelInfo[countPerPack];

        int iSub, iLevel;
        for(int i = 0; i < countPerPack; i++)
        {
            iSub = i + 1;
            iLevel = levelMgr.ConvertToLevel(iPack, iSub);
            LevelInfo info = new LevelInfo();
            info.FromJson(levelMgr.GetLevelInfo("levels", iLevel));
            levelsInfo[i] = info;
        }

        // In the player's furthest pack the grid scrolls to the current level (TopSubLevel is
        // 1-based, the scroll index 0-based); in any other pack it aims at the end, which
        // CacheThumbnails clamps.
        if(iPack == player.TopMainLevel)
        {
            scrollPos = player.TopSubLevel - 1;
        }
        else
        {
            scrollPos = levelMgr.packs[iPack - 1].levelCount;
        }

        System.Action startInitGridView = delegate
        {
            if(m_PlayItemsAnimOnEnter)
            {
                m_GridView.alpha = 0; 
                SetDisable();
            }
            InitGridView();
        };

        if(!m_CacheThumbnail)
        {
            thumbnailsCached = true;
            startInitGridView.Invoke();
        }
        else
        {
            thumbnailsCached = false;
            CacheThumbnails(startInitGridView);
        }
    }

    public override void OnUnload()
    {
        base.OnUnload();

        if(m_CacheThumbnail)
        {
            LevelThumbnailCreater.instance.ClearCache();
        }

        m_GridView.onItemPointerClick.RemoveListener(OnGridItemClick);
    }

    public override void OnEnterBegin()
    {
        base.OnEnterBegin();

        m_GridView.scrollEnabled = false;

        if(m_PlayItemsAnimOnEnter)
        {
            StartCoroutine(PlayItemsAnim());
        }
    }

    public override void OnEnterEnd()
    {
        m_GridView.scrollEnabled = true;
        m_GridView.autoItemEnterAnim = true;

        base.OnEnterEnd();
    }

    void CacheThumbnails(System.Action cachedCallback)
    {
        int cacheCount = m_InViewItemCount;
        cacheCount = Mathf.Min(cacheCount, levelsInfo.Length);

        int cacheStart = scrollPos;
        // Clamps the window to the array. Example: 20 levels, 9 in view and scrollPos 20 give
        // start max(0, min(11, 20)) = 11, so levels 11 to 19 (0-based) are fetched.
        cacheStart = Mathf.Max(0, Mathf.Min(levelsInfo.Length - cacheCount, cacheStart));

        int cmplCount = 0;

        System.Action<Sprite> onThumbnailCached = delegate(Sprite sp)
        {
            cmplCount++;
            // Counts completed fetches; the grid is built only after the last one reports.
            if(cmplCount >= cacheCount)
            {
                cachedCallback();
                thumbnailsCached = true;
            }
        };

        for(int i = cacheStart; i < cacheStart + cacheCount; i++)
        {
            LevelThumbnailCreater.instance.FetchThumbnail(levelsInfo[i].queue, levelsInfo[i].mapSize, 
                true, onThumbnailCached);
        }
    }

    IEnumerator PlayItemsAnim()
    {
        yield return new WaitForSeconds(m_ItemsAnimDelay);
        m_GridView.alpha = 1;
        m_GridView.PlayItemsEnterAnim();
        SetEnable();
    }

    void InitGridView()
    {
        int iPack = player.SelectedMainLevel;
        int countPerPack = levelMgr.packs[iPack - 1].levelCount;

        int iSub, iLevel;
        for(int i = 0; i < countPerPack; i++)
        {
            iSub = i + 1;
            iLevel = levelMgr.ConvertToLevel(iPack, iSub);
            LevelInfo info = levelsInfo[i];

            Hashtable itemArg = new Hashtable();
            itemArg["level"] = info;

            // State 2 marks levels in packs before the player's top pack, or before TopSubLevel in
            // the other packs; 1 marks the level at TopSubLevel and 0 those after it. Example:
            // with the top at pack 3, sub 5, pack 3 sub 4 is 2, sub 5 is 1 and sub 6 is 0.
            if(iPack < player.TopMainLevel)
            {
                itemArg["progressState"] = 2;
            }
            else
            {
                if(iSub < player.TopSubLevel)
                {
                    itemArg["progressState"] = 2;
                }
                else if(iSub > player.TopSubLevel)
                {
                    itemArg["progressState"] = 0;
                }
                else
                {
                    itemArg["progressState"] = 1;
                }
            }

            // The description is the level's trace or its progress text, depending on
            // m_DescContent. Items are unlocked in earlier packs and, from the top pack on, up to
            // TopSubLevel.
            m_GridView.AddItem(string.Format(AY_Localization.GetText("SubLevel1"), iSub), null, 
                m_DescContent == DescContent.Trace ? 
                    info.trace : 
                    GetLevelProgress(iLevel), 
                iPack >= player.TopMainLevel ? iSub <= player.TopSubLevel : true, 
                itemArg);
        }

        m_GridView.ScrollTo(scrollPos);
        m_GridView.onItemPointerClick.AddListener(OnGridItemClick);
    }

    string GetLevelProgress(int level)
    {
        string str;
        bool pass = false;
        int hintCount = 0;
        int main, sub;
        levelMgr.ConvertToPackAndSubLevel(level, out main, out sub);
        GameApp.player.HintGetLevelUsedCount(main, sub, out pass, out hintCount);
        // Pass or not-pass text, followed by the hint count with a singular key for one hint and a
        // plural one for more; zero hints adds nothing.
        str = pass ? AY_Localization.GetText("SubLevelA1") : AY_Localization.GetText("SubLevelA2");
        if(hintCount != 0)
        {
            if(hintCount == 1)
            {
                str += "   " + string.Format(AY_Localization.GetText("SubLevel3"), hintCount);
            }
            else
            {
                str += "   " + string.Format(AY_Localization.GetText("SubLevel2"), hintCount);

            }
        }
        return str;
    }

    void SetPackImage()
    {
        if(m_PackImage != null)
        {            
            int pack = GameApp.player.SelectedMainLevel;
            // Pads the pack number to three digits for packs below 100: pack 3 gives "003", pack
            // 12 gives "012".
            string path = (pack > 9) ? "GameSprite/LevelIconSmall/0" + pack : 
                "GameSprite/LevelIconSmall/00" + pack;

            m_PackImage.enabled = true;
            m_PackImage.sprite = Resources.Load<Sprite>(path);
        }
    }

    protected override void Update()
    {
        // Raises each init and load notification once; the load one is held until thumbnailsCached
        // is true.
        if(onInitInvoked)
        {
            onInitUpdated.Invoke(this);
            onInitInvoked = false;
        }

        if(onLoadInvoked && thumbnailsCached)
        {
            onLoadUpdated.Invoke(this);
            onLoadInvoked = false;
        }
    }

	protected override void InitButton ()
	{
        BtnActions.Add("btn_Back", BtnBack);
        BtnActions.Add("btn_AndroidBack", BtnBack);
        base.InitButton();
	}

    void OnGridItemClick(AY_GridView.GridItem item)
    {
        AY_AudioMgr.PlaySound("OnButtonClick");
        // Grid indexes are 0-based, sub-levels 1-based.
        GameApp.player.SelectedSubLevel = item.itemIndex + 1;
        GameApp.Mode = GameMode.Normal;
        viewManager.GotoScreen("PlayGroundScreen", 
            GetEffectParam("PlayGroundScreen", viewName, SCREEN_FORWARD));
    }

    void BtnBack()
    {
        viewManager.GotoScreen(m_PackScreenName, 
            GetEffectParam(m_PackScreenName, viewName, SCREEN_BACK));
    }
}
