// The start's scene data: what the engine loads with the main scene (or the test scene). The editor's serialized
// parts of the views' prefabs (item and row prefabs, pools, art, toggles) are set on the stand-in's placeholders,
// then the scene's root objects are created, before the first frame.
using System.Linq;
using System.Reflection;
using SYVORIX;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine;
using UnityEngine.UI;

public static class SceneLoader
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    // The scene's roots as the engine loads them. The test scene's view manager opens ScreenSimple itself.
    public static void Load(bool testScene = false)
    {
        if (testScene) {
            Resources.Load<GameObject>("TestRoot").GetComponent<TestRoot>().defaultViewName = "";
            Root("TestRoot", "viewroot");
            return;
        }
        WirePrefabs();
        Root("GameApp", "Untagged");
        Root("AY_ViewManager", "viewroot");
        // the scene objects that views look up, made as the editor makes them
        Root("ScreenshotCapturer", "Untagged").GetComponent<ScreenshotCapturer>().Init();
        LevelThumbnailCreater thumbnails = Resources.Load<GameObject>("LevelThumbnailCreater").GetComponent<LevelThumbnailCreater>();
        Set(thumbnails, "m_CharItemPrefab", Resources.Load<GameObject>("ThumbnailCharItem"));
        Set(thumbnails, "m_LevelBg", Enumerable.Range(2, 6).Select(i => Resources.Load<Sprite>("level_bg" + i)).ToArray());
        Root("LevelThumbnailCreater", "Untagged").GetComponent<LevelThumbnailCreater>().CreateLevelGrids();
    }

    static GameObject Root(string name, string tag)
    {
        GameObject asset = Resources.Load<GameObject>(name);
        asset.tag = tag;
        GameObject go = Object.Instantiate(asset);
        go.name = name;
        return go;
    }

    // The parts that the editor wires into the views' prefabs.
    static void WirePrefabs()
    {
        // the board: letter and answer prefabs, the answer layout, the guide hand's sizes, the particle, the hidden
        // stuck prompt, the solution button's art; the daily win dialog's buttons and its countdown, hidden at first
        GameObject play = Resources.Load<GameObject>("Prefabs/Screens/PlayGroundScreen");
        CoreController core = play.GetComponentsInChildren<CoreController>(true)[0];
        core.GetComponentsInChildren<CharButtonPool>(true)[0].Prefab = Resources.Load<GameObject>("CharButton");
        Set(core, "m_AnswerCharPrefab", Resources.Load<GameObject>("AnswerBox"));
        Set(core, "m_GuideHandSize", new float[] { 1, 1, 1, 1, 1, 1, 1 });
        Part(core, "m_AnswerContainer").AddComponent<VerticalLayoutGroup>();
        PlayGroundScreen screen = play.GetComponent<PlayGroundScreen>();
        Set(screen, "m_SolutionSprites", new[] { Resources.Load<Sprite>("solution"), Resources.Load<Sprite>("solution_used") });
        Part(screen, "m_RevealLetterParticle").AddComponent<ParticleSystem>();
        Part(screen, "m_StuckPrompt").SetActive(false);
        FinishDailyDialog finish = Resources.Load<GameObject>("Prefabs/Dialogs/FinishDailyDialog").GetComponent<FinishDailyDialog>();
        Button(Part(finish, "m_HomeButton"), "btn_AfterFinishDaily");
        Button(Part(finish, "m_NewDailyButton"), "btn_NewDaily");
        Part(finish, "m_TimeText").SetActive(false);

        // the buttons that views show and hide, named after the action that the view binds to them
        Button(Part(screen, "m_HintButton"), "btn_Hint");
        Button(Part(screen, "m_HintOverButton"), "btn_HintOver");
        Button(Part(screen, "m_MoreHintButton"), "btn_MoreHint");
        Button(Part(screen, "m_SolutionButton"), "btn_Solution");
        Button(Part(screen, "m_GuidHintButton"), "btn_GuidHint");
        SettingScreen setting = Resources.Load<GameObject>("Prefabs/Screens/SettingScreen").GetComponent<SettingScreen>();
        Button(setting.RedeemBtn, "btn_Redeem");
        Button(setting.LogoutBtn, "btn_Logout");
        Button(setting.CheatBtn, "btn_CheatDialog");
        Button(Resources.Load<GameObject>("Prefabs/Screens/HomeScreen").GetComponent<HomeScreen>().btnDaily, "btn_DailyLevel");
        MoreHintDialog moreHint = Resources.Load<GameObject>("Prefabs/Dialogs/MoreHintDialog").GetComponent<MoreHintDialog>();
        Button(moreHint.FBSharebtn, "btn_ShareF");
        Button(moreHint.TwitterSharebtn, "btn_ShareT");

        // the won level's dialog counts its score up as it enters: its view animation plays ScoreIncAnim on the score text,
        // and the view manager's effect settings name that animation as the dialog's enter animation
        GameObject win = Resources.Load<GameObject>("Prefabs/Dialogs/WinSubLevelDialog");
        Part(win.GetComponent<WinSubLevelDialog>(), "m_ScoreText").AddComponent<ScoreIncAnim>();
        AY_ViewAnim anim = win.AddComponent<AY_ViewAnim>();
        Set(anim, "m_EffectAsset", new TextAsset("<Anim><Vars/><Timeline name=\"enter\"><KeyPoint time=\"0\">"
            + "<Element type=\"AnimClip\" target=\"m_ScoreText\" action=\"play\" animName=\"increase\" time=\"1\"/></KeyPoint></Timeline></Anim>"));
        anim.ParseData();
        anim.InitVars();
        Set(Resources.Load<GameObject>("AY_ViewManager").GetComponent<AY_ViewManager>(), "m_SettingsProvider",
            new TextAsset("{\"effectparams\":[{\"to\":\"WinSubLevelDialog\",\"from\":\"PlayGroundScreen\",\"def\":{\"enteranim\":\"enter\"}}]}"));

        // the grids' item prefabs
        Set(Grid("MainLevelScreen"), "m_itemPrefab", Resources.Load<GameObject>("PackItemView"));
        Set(Grid("SubLevelScreen"), "m_itemPrefab", Resources.Load<GameObject>("LevelItemView"));
        Set(Grid("PackWithBoardScreen"), "m_itemPrefab", Resources.Load<GameObject>("PackBoardItemView"));

        // creating a puzzle: the letter cell, its art and font size per map size, the three steps, the share picture
        CreatePuzzleScreen create = Resources.Load<GameObject>("Prefabs/Screens/CreatePuzzleScreen").GetComponent<CreatePuzzleScreen>();
        create.CharItemPrefab = Resources.Load<GameObject>("U_CreatePuzzle");
        create.CPImage = Enumerable.Range(0, 8).Select(i => Resources.Load<Sprite>("cp" + i)).ToArray();
        create.CPFontSize = new int[8];
        create.Procedures = Enumerable.Range(0, 3).Select(i => Resources.Load<GameObject>("CreateStep" + i)).ToArray();
        create.ScreenshotCreaterPrefab = Resources.Load<GameObject>("PuzzleScreenshotCreater");
        Button(Child(create.Btns, "btn_CreatePuzzleSend"), "btn_CreatePuzzleSend");
        PuzzleScreenshotCreater picture = create.ScreenshotCreaterPrefab.GetComponent<PuzzleScreenshotCreater>();
        picture.CharItemPrefab = create.CharItemPrefab;
        picture.CPImage = create.CPImage;
        picture.CPFontSize = create.CPFontSize;

        // the leaderboard's and the invitation's rows, and the invite button, shown once a friend is selected
        Resources.Load<GameObject>("Prefabs/Screens/LeaderBoardScreen").GetComponent<LeaderBoardScreen>().LBPrefab = Resources.Load<GameObject>("U_LBPrefab");
        InviteDialog invite = Resources.Load<GameObject>("Prefabs/Dialogs/InviteDialog").GetComponent<InviteDialog>();
        invite.InvitePrefab = Resources.Load<GameObject>("U_InvitePrefab");
        Button(invite.Invitebtn, "btn_DoInvite");

        // the rating stars; the questionnaire's steps: its start button, three questions of three answers each, its
        // progress bar, which takes no tap, and its rate button, each step with its texts
        GameObject rate = Resources.Load<GameObject>("Prefabs/Dialogs/RateDialog");
        rate.GetComponent<RateDialog>().RateStar = Enumerable.Range(1, 5).Select(i => Child(rate, "Star" + i).AddComponent<Image>()).ToArray();
        QuestionnaireDialog qu = Resources.Load<GameObject>("Prefabs/Dialogs/QuestionnaireDialog").GetComponent<QuestionnaireDialog>();
        GameObject questions = Part(qu, "m_QuestionObject");
        Set(qu, "m_QuestionItems", Enumerable.Range(1, 3).Select(i => Toggles(Child(questions, "Question" + i), 3).gameObject).ToArray());
        foreach (AY_Toggle mark in Toggles(Part(qu, "m_Bar"), 4).GetComponentsInChildren<AY_Toggle>(true))
            mark.interactable = false;
        Button(Child(Part(qu, "m_StartObject"), "StartBtn"), "StartBtn");
        Button(Child(Part(qu, "m_RateObject"), "RateBtn"), "RateBtn");
        foreach (var (step, texts) in new[] { ("m_StartObject", new[] { "m_StartTitleText", "m_StartHintText" }), ("m_QuestionObject", new[] { "m_QuestionTitleText" }),
                ("m_RateObject", new[] { "m_RateTitleText", "m_RateInfoText", "m_RateHintText" }) })
            foreach (string text in texts) Part(qu, text).transform.SetParent(Part(qu, step).transform);

        // the shop's price labels, one per product, named after it
        ShopDialog shop = Resources.Load<GameObject>("Prefabs/Dialogs/ShopDialog").GetComponent<ShopDialog>();
        shop.PriceTag = Enumerable.Range(1, 5).Select(i => Child(shop.gameObject, "hint_" + i).AddComponent<Text>()).ToArray();
        shop.PriceTitle = Enumerable.Range(1, 5).Select(i => Child(shop.gameObject, "title_" + i).AddComponent<Text>()).ToArray();

        // the views that show the banner and those that hide it
        Resources.Load<GameObject>("Prefabs/Screens/SettingScreen").GetComponent<SettingScreen>().mADBannerMode = ADBannerMode.show;
        Resources.Load<GameObject>("Prefabs/Screens/RedeemScreen").GetComponent<RedeemScreen>().mADBannerMode = ADBannerMode.hide;
    }

    // A button of the prefab: the object, named as the editor names it, gets its image and its AY_Button.
    static void Button(GameObject part, string name)
    {
        part.name = name;
        part.AddComponent<Image>();
        part.AddComponent<AY_Button>();
    }

    static AY_GridView Grid(string screen)
    {
        return Resources.Load<GameObject>("Prefabs/Screens/" + screen).GetComponentsInChildren<AY_GridView>(true)[0];
    }

    static AY_ToggleGroup Toggles(GameObject owner, int count)
    {
        AY_ToggleGroup group = owner.AddComponent<AY_ToggleGroup>();
        AY_Toggle[] toggles = Enumerable.Range(0, count).Select(i => Child(owner, owner.name + "_" + i).AddComponent<AY_Toggle>()).ToArray();
        foreach (AY_Toggle toggle in toggles)
            Set(toggle, "m_normalState", new AY_Toggle.StateEntity());
        Set(group, "m_Toggles", toggles);
        return group;
    }

    // A child of a prefab: parented before its components come, so it stays an asset object.
    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, Private).SetValue(owner, value);
    }

    // A serialized part of a view or script, as the GameObject it stands on.
    public static GameObject Part(object owner, string field)
    {
        object part = owner.GetType().GetField(field, Private).GetValue(owner);
        return part as GameObject ?? ((Component)part).gameObject;
    }
}
