/*
 * Dialog shown after winning a sub-level, filled from the Player.LevelWinInfo passed as its load
 * argument. It picks a random headline from a localized list and can load the pack icon from
 * streamed textures. For a new level it shows the completion percent and LevelMgr's score range.
 * Otherwise it shows a fixed message and the score for the player's top level. It plays a sound on
 * entering and closes itself m_WaitTime seconds after entry finishes, or sooner through
 * btn_AfterWinSub.
 */
using System;

using RalbeVex.Public;

using UnityEngine;
using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// 描述获得“成就点”的弹窗。
/// </summary>
public class WinSubLevelDialog : AY_DialogView {
    /// <summary>
    /// 是否载入PackIcon。
    /// </summary>
    [SerializeField]
    bool m_LoadPackIcon = true;

    /// <summary>
    /// 等待时间。
    /// </summary>
    [SerializeField]
    float m_WaitTime = 0.1F;

    /// <summary>
    /// 等级文字。
    /// </summary>
    [SerializeField]
    Text m_GradeText;

    /// <summary>
    /// 信息文字。
    /// </summary>
    [SerializeField]
    Text m_InfoText;

    /// <summary>
    /// 成就点文字。
    /// </summary>
    [SerializeField]
    Text m_ScoreText;

    /// <summary>
    /// 关卡包的图标。
    /// </summary>
    [SerializeField]
    Image m_PackIconImage;

    /// <summary>
    /// 成就点的文字格式。
    /// </summary>
    [NonSerialized]
    public string scoreFormat;

    /// <summary>
    /// 起始得分。
    /// </summary>
    [NonSerialized]
    public int scoreFrom;

    /// <summary>
    /// 终止得分。
    /// </summary>
    [NonSerialized]
    public int scoreTo;

    /// <summary>
    /// 成就信息。
    /// </summary>
    [NonSerialized]
    public Player.LevelWinInfo winInfo;

    /// <summary>
    /// Candidate headlines, one of which is picked at random for each showing.
    /// </summary>
    string[] titles;

    [SerializeField]
    string m_EnterBeginAudio = "AfterSub";

    /// <summary>
    /// 成就点文字。
    /// </summary>
    public Text scoreText {
        get {
            return m_ScoreText;
        }
    }

    LevelMgr levelMgr {
        get {
            return GameApp.levelMgr;
        }
    }

    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
        // The localized WinSubLevel1 text holds the headlines separated by '>'.
        titles = AY_Localization.GetText("WinSubLevel1").Split('>');
        scoreFormat = AY_Localization.GetText("WinSubLevel4");
    }

    /// <summary>
    /// 加载视图事件。
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnLoad(object args) {
        base.OnLoad(args);

        // args must be a Player.LevelWinInfo; it is kept in the public winInfo field.
        winInfo = args as Player.LevelWinInfo;

        UpdateWinInfo(winInfo);
    }

    public override void OnEnterBegin()
    {
        base.OnEnterBegin();
        // An empty audio name skips the sound.
        if (!string.IsNullOrEmpty(m_EnterBeginAudio)) {
            AY_AudioMgr.PlaySound(m_EnterBeginAudio);
        }
    }
    

    public override void OnEnterEnd()
    {
        base.OnEnterEnd();
        // With the default 0.1, the dialog closes a tenth of a second after its entry completes.
        WaitForSecondsDo(m_WaitTime, ()=>{
            NormalClose();
        });
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_AfterWinSub", NormalClose);
        base.InitButton();
    }

    /// <summary>
    /// 更新弹窗的成就信息。
    /// </summary>
    /// <param name="winInfo">成就信息</param>
    void UpdateWinInfo(Player.LevelWinInfo winInfo) {
        UpdateView(winInfo.IsNewLevel, winInfo.SelectedSubLevel, winInfo.SelectedMainLevel, levelMgr.GetMainLevelTitle(winInfo.SelectedMainLevel));
    }

    void SetImageSprite(Image img, string path, bool setNativeSize = true) {
        // Uses the cached texture when present. Otherwise it starts from the default texture and
        // passes it by ref to LoadTexture for the path.
        Texture2D texture = StreamTextureLoader.FetchTexture(path);
        if (texture == null) {
            texture = StreamTextureLoader.GetTextureDefault();
            StreamTextureLoader.LoadTexture(path, ref texture, true, true);
        }
        // The sprite covers the whole texture with a centred pivot, and white colour leaves it
        // untinted.
        img.sprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (setNativeSize) {
            img.SetNativeSize();
        }
        img.color = Color.white;
    }

    /// <summary>
    /// 更新弹窗视图。
    /// </summary>
    /// <param name="isNewLevel">是否是新的关卡</param>
    /// <param name="subLevel">子关卡</param>
    /// <param name="mainLevel">主关卡</param>
    /// <param name="mainLevelName">主关卡名称</param>
    void UpdateView(bool isNewLevel, int subLevel, int mainLevel, string mainLevelName) {
        // Random.Range with int bounds excludes the upper bound, so every index of titles can be
        // picked.
        m_GradeText.text = titles[UnityEngine.Random.Range(0, titles.Length)];
        if (m_PackIconImage != null && m_LoadPackIcon) {
            // Pads mainLevel to three digits: 7 gives "GameSprite/PackIcon/007" and 12 gives
            // "GameSprite/PackIcon/012".
            string iconPath = mainLevel > 9 ? "GameSprite/PackIcon/0" + mainLevel : "GameSprite/PackIcon/00" + mainLevel;
            SetImageSprite(m_PackIconImage, iconPath);
        }

        if (isNewLevel) {
            // packs is zero-based while mainLevel is one-based. The percent is subLevel over the
            // pack's level count, so sub-level 5 of 20 gives 25, shown as "25".
            int count = levelMgr.packs[mainLevel - 1].levelCount;
            float percent = (((float)subLevel) / count) * 100.0F;
            string desc = AY_Localization.GetText("WinSubLevelA1", string.Empty);
            m_InfoText.text = string.IsNullOrEmpty(desc) ? string.Empty  : string.Format(desc, percent.ToString("0"), mainLevelName.ToUpper());
            // Both ends of the score range go into public fields, but the text shows the starting
            // value.
            levelMgr.ScoreGetByLevel(mainLevel, subLevel, out scoreFrom, out scoreTo);
            SetScoreText(scoreFrom);
        }
        else {
            m_InfoText.text = AY_Localization.GetText("WinSubLevelA2");
            // Replays convert the player's top main and sub level into a level number and show the
            // score for the level before it.
            int curLevel = GameApp.levelMgr.ConvertToLevel( GameApp.player.TopMainLevel, GameApp.player.TopSubLevel );
            levelMgr.ScoreGetByLevel(curLevel - 1, out scoreTo);
            SetScoreText(scoreTo);
        }
    }

    /// <summary>
    /// 更新成就点文字。
    /// </summary>
    /// <param name="score">成就点</param>
    void SetScoreText(int score) {
        if (m_ScoreText != null) {
            // The format string is used as a prefix, not passed to string.Format.
            m_ScoreText.text = scoreFormat + score;
        }
    }
}
