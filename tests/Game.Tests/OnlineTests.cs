/*
 * Exercises the game's online parts end to end: creating and fetching puzzles by code through
 * GameServer, screenshot capture and sharing, Facebook sign-in, the leaderboard and invites, store
 * purchases checked by RSA signature, redeem codes, item exchange and the base-32 puzzle codes.
 * Environment variables set the Facebook user and friends, the server state file, the redeem codes
 * and the check-in. Tests that set them clear them in finally blocks so later tests start without
 * them. Facebook tests use StartSignedIn and SignOut. Purchase tests start through
 * StartWithStoreKey on copied Resources whose appcfg holds a test RSA public key, then Purchase
 * builds the store's answer and Buy delivers it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Facebook.Unity;
using OnePF;
using RalbeVex.Private;
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class OnlineTests
{
    const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

    [Fact]
    public void ACreatedPuzzleShowsTheCodeThatFetchesItBack()
    {
        AY_ViewManager views = Harness.StartGame();
        Actions.Tap(views.GetCurrScreen(), "btn_CreatePuzzle");
        Harness.Frames(40);
        CreatePuzzleScreen create = Harness.Screen<CreatePuzzleScreen>();

        // Text typed on the field's keyboard reaches the field upper-cased within 2 frames, and
        // the send buttons appear.
        create.CreateInputField.keyboard.text = "go up";
        Harness.Frames(2);
        Assert.Equal("GO UP", create.CreateInputField.text);
        Assert.True(create.Btns.activeSelf);
        Actions.Tap(create, "btn_CreatePuzzleSend");
        Harness.Frames(5);

        // After sending, the third step is shown and the puzzle code is the last space-separated
        // word of its text.
        Assert.True(create.Procedures[2].activeSelf);
        string code = create.PuzzleIDText.text.Split(' ').Last();
        string fetched = null;
        // The callback gets 0 with the puzzle JSON on success; any other code becomes a failed
        // string, which the parse below cannot pass.
        AY_Puzzle.FetchPuzzle(code, (ret, puzzle) => fetched = ret == 0 ? puzzle : "failed " + ret);
        Harness.Frames(2);
        // LevelInfo parses the fetched JSON, and the words are sorted so their order does not
        // matter.
        Assert.Equal(new[] { "GO", "UP" }, new LevelInfo(fetched).words.OrderBy(w => w));
    }

    [Fact]
    public void ACaptureOfACopyLeavesNoCopyOnTheCaptureCanvas()
    {
        Harness.StartGame();
        Texture2D shot = null;
        // With the copy flag true, the capture returns a 64-wide texture and leaves the capture
        // canvas with no child, so the copy is removed after the shot.
        ScreenshotCapturer.instance.CaptureGameObject(new GameObject("Picture"), new Vector2(64, 32), true, t => shot = t);
        Harness.Frames(5);
        Assert.Equal(64, shot.width);
        Assert.Equal(0, ScreenshotCapturer.instance.transform.Find("Canvas").childCount);
    }

    [Fact]
    public void SharingATextureSavesItsPictureForTheShare()
    {
        Harness.StartGame();
        // Sharing a texture writes exactly one share_image_ PNG under the internal storage images
        // folder.
        AY_Share.ShareWithTexture("Puzzle", "Try it", "http://share-page.example", new Texture2D(8, 8));
        Assert.Single(Directory.GetFiles(Path.Combine(AY_File.GetInternalStoragePath(), "images"), "share_image_*.png"));
    }

    [Fact]
    public void AFriendsPuzzleIsFetchedByItsCodePlayedAndCountedAsPassed()
    {
        // Both flags are saved in the fresh directory before StartGame(dir) starts on it.
        string dir = Harness.Fresh();
        AY_Data.SetBool("eventrecorder", "FirstRun", true);
        AY_Data.SetBool("eventrecorder", "FirstHTP", true);
        AY_ViewManager views = Harness.StartGame(dir);
        string id = null;
        // The id returned through the callback is the code typed into the fetch dialog below.
        AY_Puzzle.CreatePuzzle("{\"queue\":\"UPOG\",\"words\":[\"GO\",\"UP\"]}", created => id = created);

        Actions.Tap(views.GetCurrScreen(), "btn_FetchPuzzle");
        Harness.Frames(20);
        FetchPuzzleDialog fetch = Harness.Dialog<FetchPuzzleDialog>("FetchPuzzleDialog");
        // An unknown code leaves the fetch dialog up with its error text set.
        fetch.CodeInputField.text = "ZZZ";
        Actions.Tap(fetch, "btn_ExcuteFetch");
        Harness.Frames(5);
        Assert.Equal("FetchPuzzleDialog", views.GetCurrScreenOrDialogName());
        Assert.NotEqual("", fetch.m_ErrorText.text);

        // The real code opens the playground in Fetched mode.
        fetch.CodeInputField.text = id;
        Actions.Tap(fetch, "btn_ExcuteFetch");
        Harness.Frames(80);
        Assert.Equal("PlayGroundScreen", views.GetCurrScreenOrDialogName());
        CoreController core = Actions.Core();
        Assert.Equal(GameMode.Fetched, core.gameMode);

        // One swipe alone records no pass; only after the second swipe does the server count one
        // pass for this puzzle id and the finish dialog appear.
        Actions.Swipe(core, "00", "01");

        Harness.Frames(60);
        Assert.Empty(GameServer.Server.PuzzlePasses);
        Actions.Swipe(core, "01", "00");
        Harness.Frames(60);
        Assert.Equal(1, GameServer.Server.PuzzlePasses[id]);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FinishCreatePuzzleDialog>());
    }

    [Fact]
    public void APuzzleKeptInTheServerStateFileIsFetchedInALaterRun()
    {
        // The state file goes in the fresh directory, and the variable is cleared in finally so
        // other tests run without it.
        string state = Path.Combine(Harness.Fresh(), "server.json");
        try {
            Environment.SetEnvironmentVariable("SERVER_STATE_FILE", state);
            Harness.StartGame();
            string id = null;
            AY_Puzzle.CreatePuzzle("{\"queue\":\"UPOG\",\"words\":[\"GO\",\"UP\"]}", created => id = created);
            Harness.Frames(2);
            // a new process: the server forgets, and its next request reads the file
            Harness.StartGame();
            string fetched = null;
            AY_Puzzle.FetchPuzzle(id, (ret, puzzle) => fetched = ret == 0 ? puzzle : "failed " + ret);
            Harness.Frames(2);
            // The later fetch returns the created JSON unchanged.
            Assert.Equal("{\"queue\":\"UPOG\",\"words\":[\"GO\",\"UP\"]}", fetched);
        } finally {
            Environment.SetEnvironmentVariable("SERVER_STATE_FILE", null);
        }
    }

    [Fact]
    public void TheLeaderboardRanksTheSignedInUserAmongFriendsWithALevel()
    {
        try {
            // The user is 100, with friends Ann (200) and Bob (300); level data is set for Ann and
            // the user only.
            AY_ViewManager views = StartSignedIn("100", "Me", "200:Ann;300:Bob");
            AY_Api.SetLargeFBData("200", new Dictionary<string, int> { { "Level", 9 } });
            AY_Api.SetLargeFBData("100", new Dictionary<string, int> { { "Level", 4 } });

            Actions.Tap(views.GetCurrScreen(), "btn_LeaderBoard");
            Harness.Frames(40);
            Assert.Equal("LeaderBoardScreen", views.GetCurrScreenOrDialogName());
            U_LBPrefab[] rows = Harness.Screen<LeaderBoardScreen>().LBPool.GetComponentsInChildren<U_LBPrefab>();
            // Bob has no level data and gets no row; Ann at level 9 ranks above the user at level
            // 4, who is shown as You.
            Assert.Equal(new[] { "Ann", "You" }, rows.Select(r => r.FBName.text));
            Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.rankText.text));
            int ann, me;
            // A row's score is its level's score from ScoreGetByLevel, so the expected texts are
            // built the same way.
            GameApp.levelMgr.ScoreGetByLevel(9, out ann);
            GameApp.levelMgr.ScoreGetByLevel(4, out me);
            Assert.Equal(new[] { "Score: " + ann, "Score: " + me }, rows.Select(r => r.info.text));
        } finally {
            SignOut();
        }
    }

    [Fact]
    public void InvitingFriendsNeedsOneSelectedThenSendsTheRequestAndSaysSo()
    {
        try {
            // FB_INVITABLE_FRIENDS lists the friends the invite dialog offers, as id:name pairs
            // separated by semicolons.
            Environment.SetEnvironmentVariable("FB_INVITABLE_FRIENDS", "301:Dan;302:Eve");
            AY_ViewManager views = StartSignedIn("100", "Me", "200:Ann");
            Actions.Tap(views.GetCurrScreen(), "btn_Setting");
            Harness.Frames(40);
            Actions.Tap(views.GetCurrScreen(), "btn_Invite");
            Harness.Frames(40);
            Assert.Equal("InviteDialog", views.GetCurrScreenOrDialogName());
            InviteDialog invite = Harness.Dialog<InviteDialog>("InviteDialog");

            // The invite button is hidden until tapping Trigger makes it show.
            Assert.Equal("btn_DoInvite is not shown", Actions.Tap(invite, "btn_DoInvite"));
            Actions.Tap(invite, "Trigger");
            Harness.Frames(20);
            Actions.Tap(invite, "btn_DoInvite");
            Harness.Frames(20);
            // After sending, a message confirms it and the dialog closes back to SettingScreen.
            Assert.Equal(new[] { "Invitations sent!" }, Harness.Messages());
            Assert.Equal("SettingScreen", views.GetCurrScreenOrDialogName());
        } finally {
            Environment.SetEnvironmentVariable("FB_INVITABLE_FRIENDS", null);
            SignOut();
        }
    }

    [Fact]
    public void SigningInNeedsAFacebookUserAndSigningOutForgetsIt()
    {
        try {
            // SignOut first, so no FB_USER_ID is set and the connect attempt fails.
            SignOut();
            AY_ViewManager views = Harness.StartGame();
            Actions.Tap(views.GetCurrScreen(), "btn_Setting");
            Harness.Frames(40);
            SettingScreen settings = Harness.Screen<SettingScreen>();
            Assert.False(settings.LogoutBtn.activeSelf);

            Actions.Tap(settings, "btn_Invite");
            Harness.Frames(20);
            Actions.Tap(Harness.Dialog<FBDialog>("FBDialog"), "btn_ConnectFB");
            Harness.Frames(40);
            // Without a user id, connecting opens FBFailedDialog; closing it leaves the user
            // signed out with the logout button hidden.
            Assert.Equal("FBFailedDialog", views.GetCurrScreenOrDialogName());
            Actions.Tap(Harness.Dialog<FBFailedDialog>("FBFailedDialog"), "btn_CloseDialog");
            Harness.Frames(20);
            Assert.Equal("SettingScreen", views.GetCurrScreenOrDialogName());
            Assert.False(AY_Facebook.IsConnected());
            Assert.False(settings.LogoutBtn.activeSelf);

            // With FB_USER_ID set, the same path connects, opens InviteDialog, saves the id under
            // sys/fb_user_id and shows the logout button.
            Environment.SetEnvironmentVariable("FB_USER_ID", "100");
            Actions.Tap(settings, "btn_Invite");
            Harness.Frames(20);
            Actions.Tap(Harness.Dialog<FBDialog>("FBDialog"), "btn_ConnectFB");
            Harness.Frames(40);
            Assert.Equal("InviteDialog", views.GetCurrScreenOrDialogName());
            Assert.Equal("100", AY_Data.GetString("sys", "fb_user_id"));
            Assert.True(settings.LogoutBtn.activeSelf);
            views.CloseCurrDialog();
            Harness.Frames(20);

            // Logging out through LogoutDialog clears the saved id and hides the logout button
            // again.
            Actions.Tap(settings, "btn_Logout");
            Harness.Frames(20);
            Actions.Tap(Harness.Dialog<LogoutDialog>("LogoutDialog"), "btn_LogoutFB");
            Harness.Frames(20);
            Assert.Equal("SettingScreen", views.GetCurrScreenOrDialogName());
            Assert.False(settings.LogoutBtn.activeSelf);
            Assert.False(AY_Facebook.IsConnected());
            Assert.Equal("", AY_Data.GetString("sys", "fb_user_id"));
        } finally {
            SignOut();
        }
    }

    [Fact]
    public void FacebookCallsAnswerWhenNoOneIsSignedInOrNoFriendIsChosen()
    {
        // SignOut clears the user; Init and SendObject with an empty friend list then answer false
        // through their callbacks without any frame advanced.
        SignOut();
        Harness.StartGame();
        bool? initialized = null, sent = null;
        AY_Facebook.Init(ok => initialized = ok);
        AY_Facebook.SendObject("Gift", "A hint for you", new List<string>(), null, ok => sent = ok);
        Assert.False(initialized);
        Assert.False(sent);
    }

    [Fact]
    public void AnUnpaidPurchaseAddsNoHint()
    {
        AY_ViewManager views = Harness.StartGame();
        // Tapping Buy when the store reports no purchase leaves the hint count and the shop dialog
        // as they were.
        int hints = HintMgr.hintCount;
        Actions.Tap(views.GetCurrScreen(), "btn_Shop");
        Harness.Frames(20);
        Actions.Tap(Harness.Dialog<ShopDialog>("ShopDialog"), "btn_Buy1");
        Harness.Frames(20);
        Assert.Equal(hints, HintMgr.hintCount);
        Assert.Equal("ShopDialog", views.GetCurrScreenOrDialogName());
    }

    [Fact]
    public void APaidPurchaseWithTheStoresSignatureAddsItsHints()
    {
        using (RSA store = RSA.Create(2048)) {
            // A purchase for hint_1 signed with the store key adds 5 hints and returns to
            // HomeScreen.
            AY_ViewManager views = StartWithStoreKey(store);
            int hints = HintMgr.hintCount;
            Actions.Tap(views.GetCurrScreen(), "btn_Shop");
            Harness.Frames(20);

            Buy(Harness.Dialog<ShopDialog>("ShopDialog"), "btn_Buy1", Purchase("hint_1", store, false));
            Assert.Equal(hints + 5, HintMgr.hintCount);
            Assert.Equal("HomeScreen", views.GetCurrScreenOrDialogName());
        }
    }

    [Fact]
    public void ThePurchaseSignatureCheckRefusesAWrongKeyOrAlteredData()
    {
        using (RSA store = RSA.Create(2048))
        using (RSA other = RSA.Create(2048)) {
            AY_ViewManager views = StartWithStoreKey(store);
            int hints = HintMgr.hintCount;
            Actions.Tap(views.GetCurrScreen(), "btn_Shop");
            Harness.Frames(20);

            // Data altered after signing is refused: no hints, and ShopFailedDialog opens.
            Buy(Harness.Dialog<ShopDialog>("ShopDialog"), "btn_Buy2", Purchase("hint_2", store, true));
            Assert.Equal(hints, HintMgr.hintCount);
            Assert.Equal("ShopFailedDialog", views.GetCurrScreenOrDialogName());

            // The try-again button, answered with data signed by another key, is refused too.
            Buy(Harness.Dialog<ShopFailedDialog>("ShopFailedDialog"), "btn_StoreTryAgain", Purchase("hint_2", other, false));
            Assert.Equal(hints, HintMgr.hintCount);
            Assert.Equal("ShopFailedDialog", views.GetCurrScreenOrDialogName());

            // Direct checks of the verifier: the signing key's SubjectPublicKeyInfo verifies,
            // another key or three bytes that are no key do not, and a valid signature from a
            // 1024-bit key is refused as well.
            byte[] data = Encoding.UTF8.GetBytes("{\"productId\":\"hint_2\"}");
            byte[] signature = store.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            Assert.True(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, signature, store.ExportSubjectPublicKeyInfo()));
            Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, signature, other.ExportSubjectPublicKeyInfo()));
            Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, signature, new byte[] { 1, 2, 3 }));
            using (RSA small = RSA.Create(1024))
                Assert.False(AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(data, small.SignData(data, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1), small.ExportSubjectPublicKeyInfo()));
        }
    }

    [Fact]
    public void ARedeemCodeGrantsItsItemAndLevel()
    {
        // Both files sit in the fresh directory, which StartGame below uses as its data directory.
        string codes = Path.Combine(Harness.Fresh(), "codes.json"), checkIn = Path.Combine(Path.GetDirectoryName(codes), "checkin.json");
        File.WriteAllText(checkIn, "{\"params\":{\"support_code_btn\":\"1\"}}");
        // GIFT5 grants 5 hints and restores level 4, with the completion message Enjoy.
        File.WriteAllText(codes, "{\"GIFT5\":{\"complete_msg\":\"Enjoy\",\"actions\":[{\"action\":\"get_item\",\"item_name\":\"hint\",\"value\":5},{\"action\":\"restore_level\",\"value\":\"4\"}]}}");
        try {
            Environment.SetEnvironmentVariable("REDEEM_CODES_FILE", codes);
            // the check-in, 2 s after the start, turns the Redeem button on
            Environment.SetEnvironmentVariable("CHECKIN_FILE", checkIn);
            AY_ViewManager views = Harness.StartGame(Path.GetDirectoryName(codes));
            // The check-in has to have run before Settings opens, as the Redeem tap below needs
            // the button shown.
            Harness.Frames(40);
            int hints = HintMgr.hintCount;
            Harness.Go(views, "btn_Setting", "SettingScreen");
            Actions.Tap(views.GetCurrScreen(), "btn_Redeem");
            Harness.Frames(40);
            RedeemScreen redeem = Harness.Screen<RedeemScreen>();

            // An unknown code adds nothing, and an IMGUI label reports it; OK closes that notice.
            redeem.CodeInputField.text = "nope";
            Actions.Tap(redeem, "btn_ExcuteRedeem");
            Harness.Frames(5);
            Assert.Equal(hints, HintMgr.hintCount);
            Assert.Contains("label: This redeem code is not valid.", GUI.drawn);
            Actions.Do("press OK");
            Harness.Frames(20);

            // The field upper-cases the input and drops the hyphen, so gift-5 becomes the GIFT5
            // key.
            redeem.CodeInputField.text = "gift-5";
            Assert.Equal("GIFT5", redeem.CodeInputField.text);
            Actions.Tap(redeem, "btn_ExcuteRedeem");
            Harness.Frames(5);
            Assert.Equal(hints + 5, HintMgr.hintCount);
            // restore_level 4 saves the level as 4; GetInt's last argument is the default when the
            // value is unset.
            Assert.Equal(4, AY_Data.GetInt("apprecorder", "Level", 1));
        } finally {
            Environment.SetEnvironmentVariable("REDEEM_CODES_FILE", null);
            Environment.SetEnvironmentVariable("CHECKIN_FILE", null);
        }
    }

    [Fact]
    public void ExchangeGoodsTradeTheirSourceItemOnlyWhenThereIsEnough()
    {
        Harness.StartGame();
        // A goods table entry of kind is_iap 0, as Data/goods would list it: 10 coins for 2 hints.
        var goods = (System.Collections.IDictionary)typeof(AY_ItemMgr).GetField("goodsDic", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        // Goods is a private nested type with public fields, filled here by name.
        Type type = typeof(AY_ItemMgr).GetNestedType("Goods", BindingFlags.NonPublic);
        object exchange = Activator.CreateInstance(type);
        foreach (var (field, value) in new (string, object)[] { ("goodsId", "coin_hint"), ("isIAP", 0), ("sourceItem", "coin"), ("sourceCount", 10), ("destItem", "hint"), ("destCount", 2) })
            type.GetField(field).SetValue(exchange, value);
        // goodsDic is static, so the added entry is removed in finally to keep it out of other
        // tests.
        goods["coin_hint"] = exchange;
        try {
            AY_ItemMgr.SetItemCount("coin", 15);
            int hints = AY_ItemMgr.GetItemCount("hint");
            var results = new List<int>();

            // With 15 coins, one exchange spends 10 and adds 2 hints, returning 0; a second one,
            // with only 5 coins left, returns 11 and changes nothing; hint_9 returns 1.
            AY_ItemMgr.BuyItem("coin_hint", results.Add);
            Assert.Equal(5, AY_ItemMgr.GetItemCount("coin"));
            Assert.Equal(hints + 2, AY_ItemMgr.GetItemCount("hint"));
            AY_ItemMgr.BuyItem("coin_hint", results.Add);
            AY_ItemMgr.BuyItem("hint_9", results.Add);
            Assert.Equal(new[] { 0, 11, 1 }, results);
            Assert.Equal(5, AY_ItemMgr.GetItemCount("coin"));
            Assert.Equal(hints + 2, AY_ItemMgr.GetItemCount("hint"));

            // The gem count is read from appparams iap_vd_gem: consuming 4 of 3 fails, consuming 3
            // of 3 succeeds, and receiving -2 then leaves the count at 0 rather than below it.
            AY_Data.SetInt("appparams", "iap_vd_gem", 3);
            Assert.Equal(3, AY_ItemMgr.GetItemCount("gem"));
            bool consumed = true;
            AY_ItemMgr.ConsumeItem("gem", 4, ok => consumed = ok);
            Assert.False(consumed);
            AY_ItemMgr.ConsumeItem("gem", 3, ok => consumed = ok);
            Assert.True(consumed);
            AY_ItemMgr.ReceiveItem("gem", -2);
            Assert.Equal(0, AY_ItemMgr.GetItemCount("gem"));
        } finally {
            goods.Remove("coin_hint");
        }
    }

    [Fact]
    public void PuzzleCodesRoundTripAndRefuseForeignLetters()
    {
        // Conversions round-trip across digit boundaries: 31 and 32, 1023 and 1024.
        foreach (int n in new[] { 1, 31, 32, 1023, 1024, 123456789 })
            Assert.Equal(n, GameUtils.Base32To10(GameUtils.Base10To32(n)));
        // 32 encodes as B6, so B is digit one and 6 is digit zero; 0 and negative numbers both
        // give 6, and leading 6s add nothing, as 66B gives 1.
        Assert.Equal("B6", GameUtils.Base10To32(32));
        Assert.Equal("6", GameUtils.Base10To32(0));
        Assert.Equal("6", GameUtils.Base10To32(-7));
        Assert.Equal(1, GameUtils.Base32To10("66B"));
        // Lower case and characters outside the digit set give -1.
        Assert.Equal(-1, GameUtils.Base32To10("b6"));
        Assert.Equal(-1, GameUtils.Base32To10("B0"));
    }

    // Signed in with Facebook in an earlier session: the SDK still holds the login when the game starts.
    static AY_ViewManager StartSignedIn(string id, string name, string friends)
    {
        // SignOut first clears any user left by an earlier test.
        SignOut();
        Environment.SetEnvironmentVariable("FB_USER_ID", id);
        Environment.SetEnvironmentVariable("FB_USER_NAME", name);
        Environment.SetEnvironmentVariable("FB_FRIENDS", friends);
        // The login reads the variables set just above, so they must be set before it.
        FB.LogInWithReadPermissions(new[] { "public_profile", "user_friends" }, null);
        return Harness.StartGame();
    }

    static void SignOut()
    {
        // Clears the variables, the SDK login and the cached user, friends and invitable friends,
        // so the next start finds no one signed in.
        Environment.SetEnvironmentVariable("FB_USER_ID", null);
        Environment.SetEnvironmentVariable("FB_USER_NAME", null);
        Environment.SetEnvironmentVariable("FB_FRIENDS", null);
        FB.LogOut();
        AY_Facebook.me = null;
        AY_Facebook.fbFriends = null;
        AY_Facebook.fbInvitableFriends = null;
    }

    // A copy of the game's Resources under a new data path, with one file of Data/ replaced.
    static string CopyResources(string dataFile, string text)
    {
        // A new GUID folder under the temp directory keeps each copy apart; files keep their paths
        // relative to Resources, then dataFile under Data is overwritten with text.
        string root = Path.Combine(Path.GetTempPath(), "wordgame-tests", Guid.NewGuid().ToString("N"));
        string from = Path.Combine(Harness.Src, "Resources");
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) {
            string to = Path.Combine(root, "Resources", Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        File.WriteAllText(Path.Combine(root, "Resources", "Data", dataFile), text);
        return root;
    }

    // The game started on data whose appcfg carries the store's public key.
    static AY_ViewManager StartWithStoreKey(RSA store)
    {
        // The replacement takes only if google_key appears empty in the source appcfg; the key
        // goes in as base64 of its SubjectPublicKeyInfo, the form the verifier accepts in the
        // signature test.
        string appcfg = File.ReadAllText(Path.Combine(Harness.Src, "Resources", "Data", "appcfg.json"))
            .Replace("\"google_key\":\"\"", "\"google_key\":\"" + Convert.ToBase64String(store.ExportSubjectPublicKeyInfo()) + "\"");
        string data = CopyResources("appcfg.json", appcfg);
        // A new process: the store's listeners of earlier starts are gone.
        foreach (FieldInfo f in typeof(OpenIABEventManager).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
            f.SetValue(null, null);
        // dataPath is pointed at the copy after Fresh and just before Load, so the loaded game
        // reads the altered appcfg.
        Harness.Fresh();
        Application.dataPath = data;
        return Harness.Load();
    }

    // Google Play's answer to a purchase: the purchase data and its signature by the store's key (or the data altered after signing).
    static string Purchase(string sku, RSA key, bool alter)
    {
        // purchaseTime and the token both come from the current time in milliseconds.
        long time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        string data = "{\"orderId\":\"GPA.1\",\"packageName\":\"com.example.wordpuzzle\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + time + ",\"purchaseState\":0,\"purchaseToken\":\"t" + time + "\"}";
        // The signature covers the UTF-8 bytes of the data as built, using SHA1 with PKCS#1
        // padding; changing purchaseState afterwards makes it no longer match.
        string signature = Convert.ToBase64String(key.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
        if (alter) data = data.Replace("\"purchaseState\":0", "\"purchaseState\":1");
        // The answer wraps the data, kept as a string in originalJson, together with its
        // signature, sku, item type and time.
        var purchase = new SimpleJSON.JSONClass();
        purchase["itemType"] = "inapp";
        purchase["sku"] = sku;
        purchase["purchaseTime"] = time.ToString();
        purchase["originalJson"] = data;
        purchase["signature"] = signature;
        return purchase.ToString();
    }

    // Presses the buy button while the store's pay sheet is up (its own answer held back), then the store reports the purchase.
    static void Buy(AY_DialogView view, string button, string purchase)
    {
        // The store's event object is turned off during the tap so the store's own answer is held
        // back, and turned back on in finally even if the tap throws.
        GameObject store = GameObject.Find("OpenIABEventManager");
        store.SetActive(false);
        try {
            Actions.Tap(view, button);
            Harness.Frames(5);
        } finally {
            store.SetActive(true);
        }
        // The crafted purchase then reaches the store listeners through OnPurchaseSucceeded, and
        // 20 frames let the game handle it.
        store.SendMessage("OnPurchaseSucceeded", purchase);
        Harness.Frames(20);
    }
}
