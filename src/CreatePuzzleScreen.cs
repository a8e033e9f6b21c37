/*
 * Lets the player type words, previews them as a letter grid, uploads the result as a puzzle and
 * shares its ID. Each input change is filtered by TrimToCapital and judged in
 * OnInputResultChanged. That sets a validation state that drives UpdateScreenUI and, when no word
 * exceeds ten letters, builds createdLevel through LevelFactory. SetLevelSimulation then paints
 * the level onto a 7x7 pool of cells created once in OnInit. Sending moves the screen through
 * three procedure panels: input (0), a waiting animation (1) and the puzzle ID with share buttons
 * (2), with a failed callback falling back to 0. Shares render a screenshot of createdLevel first,
 * and a failure bar reports offline or rejected uploads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using RalbeVex;
using RalbeVex.Public;

using SYVORIX.UIFrame;
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class CreatePuzzleScreen : AY_ScreenView {

    [SerializeField] public GameObject CharItemPrefab;
    [SerializeField] public Grid2D PuzzleGird;
    /// <summary>
    /// Indexed by mapSize (2 to 7), so it needs at least eight entries; CPFontSize follows the same
    /// rule.
    /// </summary>
    [SerializeField] public Sprite[] CPImage;
    [SerializeField] public int[] CPFontSize;
    [SerializeField] public SimpleInput CreateInputField;
    [SerializeField] public GameObject[] Procedures;
    [SerializeField] public GameObject NoGridText;
    [SerializeField] public GameObject Btns;
    [SerializeField] public GameObject WordLengthError;
    [SerializeField] public GameObject InputLengthError;
    [SerializeField] public Text CreatingText;
    [SerializeField] public Text PuzzleIDText;
    [SerializeField] public GameObject CreateFailedBar;
    [SerializeField] public GameObject ScreenshotCreaterPrefab;

    /// <summary>
    /// Set from a create callback that IsCallbackIDEffective accepts; shown in procedure 2 and
    /// inserted into share texts and tracking events.
    /// </summary>
    string puzzleID = string.Empty;

    /// <summary>
    /// Level being previewed and sent; every generation or rebuild assigns a new LevelInfo instance
    /// here.
    /// </summary>
    [SerializeField] private LevelInfo createdLevel = new LevelInfo();
    /// <summary>
    /// Makes SharePuzzle ignore a second share tap until the current one finishes.
    /// </summary>
    private bool isShare;

    /// <summary>
    /// Pool indexed [i, j] as read by SetAllPrefabUI and SetAllPrefabPosition; cells outside the
    /// current mapSize are closed rather than destroyed.
    /// </summary>
    private U_CreatePuzzle[,] CPs;
    /// <summary>
    /// Last filtered text that was evaluated; used to skip repeated evaluations and to refill the
    /// field after the app resumes.
    /// </summary>
    private string lastInput = string.Empty;
    /// <summary>
    /// Becomes true once any level has been generated; BtnRecreate does nothing before that.
    /// </summary>
    private bool isCreateLevelExist = false;

    private int _procedure;
    /// <summary>
    /// Write-only; every assignment reruns SetProcedure even for the same value, which would start
    /// another TextTailAnim for 1, hence the guard in BtnCreatePuzzleSend.
    /// </summary>
    private int procedure {
        set {
            _procedure = value;
            SetProcedure(value);
        }
    }

    /// <summary>
    /// Starts at -1 so the first assignment of 0 in OnLoad differs and triggers UpdateScreenUI;
    /// later assignments of the current value skip the UI refresh.
    /// </summary>
    private int _state = -1;
    private int setState {
        get { return _state; }
        set {
            if (_state != value) {
                _state = value;
                UpdateScreenUI(value);
            }
        }
    }

    public override void OnInit() {
        CreatePuzzleInputFieldInit();
        CreatePuzzlePrefabInit();
        CreateFailedBar.SetActive(false);
        base.OnInit();
    }

    public override void OnLoad(object args) {
        base.OnLoad(args);
        procedure = 0;
        setState = 0;
    }
    public override void OnEnterEnd() {
        base.OnEnterEnd();
        CreateInputField.ActivateInputField();
        viewManager.SetDisable(1);
    }

    protected override void InitButton() {
        BtnActions.Add("btn_Back", BtnBack);
        BtnActions.Add("btn_AndroidBack", BtnBack);
        BtnActions.Add("btn_Recreate", BtnRecreate);
        BtnActions.Add("btn_CreatePuzzleSend", BtnCreatePuzzleSend);
        BtnActions.Add("btn_Facebook", BtnFacebook);
        BtnActions.Add("btn_Twitter", BtnTwitter);
        BtnActions.Add("btn_Email", BtnEmail);
        BtnActions.Add("btn_SMS", BtnSMS);
        base.InitButton();
    }

    /// <summary>
    /// Only the input step reacts. On pause the field loses focus; on resume the view gets
    /// SetDisable(1f), and 0.5 seconds later the field is refilled with lastInput and refocused.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus) {
        if (_procedure == 0) {
            if (pauseStatus) {
                CreateInputField.DeactivateInputField();
            } else {
                SetDisable(1f);
                GameUtils.WaitForSecondsDo(0.5f, () => {
                    CreateInputField.text = lastInput;
                    CreateInputField.ActivateInputField();
                });
            }
        }
    }


    /// <summary>
    /// Every call first hides all four indicators so only the current state's elements remain. The
    /// grid is shown for states 3, 4 and 5, hidden for 0 and left as it was for 1 and 2.
    /// </summary>
    private void UpdateScreenUI(int state) {
        WordLengthError.SetActive(false);
        InputLengthError.SetActive(false);
        NoGridText.SetActive(false);
        Btns.SetActive(false);
        //0:没输入 1:输入失败(下溢出) 2：输入失败(上溢出) 3：存在单词超出限制 4：单词正确，但有单词不合规则 5：单词正确，单词规则正确
        if (state == 5) {//没问题
            Btns.SetActive(true);
            if (!PuzzleGird.gameObject.activeInHierarchy) {
                PuzzleGird.gameObject.SetActive(true);
            }
        } else if (state == 4) {//输入存在，但不符合规则
            WordLengthError.SetActive(true);
            if (!PuzzleGird.gameObject.activeInHierarchy) {
                PuzzleGird.gameObject.SetActive(true);
            }
        } else if (state == 2) { //input length overflow
            InputLengthError.SetActive(true);
        } else if (state == 1) {//输入有问题
            WordLengthError.SetActive(true);
        } else if (state == 0) {//没输入
            PuzzleGird.gameObject.SetActive(false);
            NoGridText.SetActive(true);
        } else if (state == 3) {
            if (!PuzzleGird.gameObject.activeInHierarchy) {
                PuzzleGird.gameObject.SetActive(true);
            }
            WordLengthError.SetActive(true);
        }
    }

    /// <summary>
    /// Exactly one of the three panels is active after each call, so Procedures needs at least
    /// three entries. Panel 2 also moves the grid to y 400 and formats the puzzle ID into the
    /// localized text.
    /// </summary>
    private void SetProcedure(int index) {
        if (0 == index) {

            Procedures[0].SetActive(true);
            Procedures[1].SetActive(false);
            Procedures[2].SetActive(false);
        }
        if (1 == index) {

            Procedures[0].SetActive(false);
            Procedures[1].SetActive(true);
            Procedures[2].SetActive(false);
            StartCoroutine(TextTailAnim());
        }
        if (2 == index) {

            Procedures[0].SetActive(false);
            Procedures[1].SetActive(false);
            Procedures[2].SetActive(true);
            PuzzleGird.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 400f);
            PuzzleIDText.text = string.Format(AY_Localization.GetText("CreatePuzzle7"), puzzleID);
        }
    }

    void CreatePuzzleInputFieldInit() {
        CreateInputField.text = string.Empty;
        // Assigns rather than adds the handler, so it replaces whatever listener the field had.
        CreateInputField.onValueChanged = HandleInputFieldChange;
    }

    //获取用户的输入，导入到生成函数中
    public void HandleInputFieldChange(string input) {
        //单次返回值为结果参数，多次返回结果差异参数  
        bool isLevelChanged = false;
        //现在的参数
        int charCount = 0;

        // Caps raw input at 74 characters before filtering; filtering only removes characters, so
        // the filtered text is at most that long too.
        if (input.Length > 74) {
            input = input.Substring(0, 74);
        }

        //数值处理过的字串
        string trimmedInput = TrimToCapital(input, out charCount);

        // When filtering changed the text, the field is overwritten and the method returns without
        // evaluating, so evaluation happens only for text already in filtered form.
        if (CreateInputField.text != trimmedInput) {
            CreateInputField.text = trimmedInput;
            return;
        }

        OnInputResultChanged(charCount, trimmedInput, out isLevelChanged);

        // Only a newly generated level repaints the grid cells; states 0 to 3 leave the cells as
        // they were.
        if (isLevelChanged) {
            SetLevelSimulation(createdLevel);
        }
    }

    /// <summary>
    /// Maps the filtered text to a state from 0 to 5 and generates a new level for states 4 and 5.
    /// Example: "HELLO WORLD" has 10 letters, so GetMapSize picks 4 (9 &lt; 10 &lt;= 16). The words
    /// become ["WORLD", "HELLO"], both within 2 to 10 letters, giving state 5.
    /// </summary>
    private void OnInputResultChanged(int charCount, string result, out bool isLevelChanged) {
        isLevelChanged = false;

        //判断区，判断参数
        //第一步 先初始化函数内部参数

        //1.1取单词数 ok 单词数使用单次的函数
        //1.2判断是否在长度限制内，单次单词的长度要在2~10之内（直接生成地图）

        if (lastInput == result) {
            return;
        }
        // Recorded before validation, so a rejected text is also not re-evaluated when it repeats.
        lastInput = result;

        if (0 == charCount) {
            //0:没输入
            setState = 0;
            return;
        }
        if (charCount < 1) { //下溢出
            setState = 1;
            return;
        }
        // 49 letters fill the largest 7x7 grid; this bound also keeps mapSize within the cell pool
        // and the CPImage and CPFontSize indexes.
        if (charCount > 49) {//上溢出 too long
            setState = 2;
            return;
        }


        //2.2处理，更改数据状态
        //对数据进行地图和单词的重建
        //2.2.1计算地图大小
        int mapSize = 0;
        // charCount is at most 49 here, so this always finds a size from 2 to 7 and its return
        // value can be ignored.
        GetMapSize(charCount, out mapSize);

        //2.2.2计算每个单词的字母数量
        string[] words;
        GetWords(result, out words);

        //2.2.3判断每个单词的长度是否符合要求。
        if (!CheckWords(words, true, 10)) {//存在超出长度限制的单词
            //0:没输入 1:输入失败(下溢出) 2：输入失败(上溢出) 3：存在单词超出限制 4：单词正确，但有单词不合规则 5：单词正确，单词规则正确 
            setState = 3;
            return;
        }

        // A word under two letters still gets a generated level to preview, but state 4 shows the
        // length error and keeps the button group hidden.
        if (!CheckWords(words, false, 2)) {//存在过短的单词
            setState = 4;
            //创建失败样本
            createdLevel = new LevelInfo();
            createdLevel.FromJson(LevelFactory.GenerateMap(mapSize, words));
            isCreateLevelExist = true;
            isLevelChanged = true;
        } else {
            //创建成功样本
            createdLevel = new LevelInfo();
            createdLevel.FromJson(LevelFactory.GenerateMap(mapSize, words));
            isCreateLevelExist = true;
            isLevelChanged = true;

            setState = 5;
        }
    }

    /// <summary>
    /// Uppercases, drops leading spaces and keeps only A to Z plus single spaces; charCount counts
    /// letters only. A space is kept only when the two characters before it are letters, so a
    /// one-letter word joins the next: "ab  c, de" becomes "AB CDE" with charCount 5.
    /// </summary>
    private string TrimToCapital(string input, out int charCount) {

        if (input == null) input = string.Empty;

        input = input.ToUpper().TrimStart(' ');

        List<char> charCell = new List<char>();
        charCount = 0;
        for (int i = 0; i < input.Length; i++) {
            if (input[i] >= 'A' && input[i] <= 'Z') {
                charCell.Add(input[i]);
                charCount++;
            } else if (input[i] == ' ' && charCell.Count > 0 && charCell[charCell.Count - 1] != ' ' && charCell.Count != 1 && charCell[charCell.Count - 2] != ' ') {
                charCell.Add(' ');
            }
        }

        return new string(charCell.ToArray());
    }

    //2.1取地图尺寸
    bool GetMapSize(int charCount, out int mapSize) {

        mapSize = 0;
        for (int i = 2; i <= 7; i++) {
            if (charCount <= i * i) {
                mapSize = i;
                return true;
            }
        }

        return false;//消息超长
    }

    //2.2取单词
    void GetWords(string input, out string[] words) {
        // TrimEnd removes a trailing kept space so no empty word appears; the array is then
        // reversed, so "AB CD EF" gives ["EF", "CD", "AB"].
        words = input.TrimEnd().Split(' ');
        for (int i = 0; i < words.Length / 2; i++) {
            string temp = words[i];
            words[i] = words[words.Length - 1 - i];
            words[words.Length - 1 - i] = temp;
        }
    }

    //2.3.3判断每个单词的长度是否符合要求。
    bool CheckWords(string[] words, bool checkMax, int length) {
        if (checkMax) {
            for (int i = 0; i < words.Length; i++) {
                if (words[i].Length > length) {
                    return false;
                }
            }
        } else {
            for (int i = 0; i < words.Length; i++) {
                if (words[i].Length < length) {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Builds a new level from the current level's mapSize and words and repaints it; the input
    /// text and state are untouched.
    /// </summary>
    void BtnRecreate() {
        if (isCreateLevelExist) {
            createdLevel = RebuildLevel(createdLevel);

            SetLevelSimulation(createdLevel);
        }
    }

    static LevelInfo RebuildLevel(LevelInfo old) {
        LevelInfo newLevel = new LevelInfo();
        LevelFactory.GenerateMap(old.mapSize, old.words);
        newLevel.FromJson(LevelFactory.GenerateMap(old.mapSize, old.words));
        return newLevel;
    }


    /// <summary>
    /// Offline sends fail at once with bar type 0 and leave the procedure unchanged. Otherwise the
    /// serialized createdLevel is uploaded while the waiting panel shows.
    /// </summary>
    void BtnCreatePuzzleSend() {
        CreateInputField.DeactivateInputField();

        if (Application.internetReachability == NetworkReachability.NotReachable) {
            OpenCreateFailedBar(0);
            return;
        }

        // Guarded because the procedure setter would start a second dots animation on a repeated
        // send.
        if (_procedure != 1) {
            procedure = 1;      //create puzzle
        }

        AY_Puzzle.CreatePuzzle(createdLevel.ToString(), puzzleID => {
            // A callback arriving after the player has left this screen is ignored.
            if (viewManager.GetCurrScreen() == this) {
                if (IsCallbackIDEffective(puzzleID)) {
                    this.puzzleID = puzzleID;
                    procedure = 2;      //puzzle id
                } else {
                    procedure = 0;      //create puzzle
                    OpenCreateFailedBar(1);
                }
            }
        });

    }

    bool IsCallbackIDEffective(string puzzleID) {
        // Rejects null, empty and the literal text "null" as an ID.
        return !string.IsNullOrEmpty(puzzleID) && puzzleID != "null";
    }

    //UI相关处理代码
    void CreatePuzzlePrefabInit() {
        // Pool is sized for the largest map; cell i goes to [i / 7, i % 7], so i = 10 lands at [1,
        // 3].
        int count = 7;
        CPs = new U_CreatePuzzle[count, count];
        for (int i = 0; i < count * count; i++) {
            U_CreatePuzzle cell = Instantiate(CharItemPrefab).GetComponent<U_CreatePuzzle>();
            cell.transform.SetParent(PuzzleGird.transform, true);
            cell.transform.localScale = Vector3.one;
            cell.position = new CharVector2(i / count, i % count);
            cell.Close();
            CPs[i / count, i % count] = cell;
        }
    }

    void SetLevelSimulation(LevelInfo levelinfo) {
        // Does nothing for a null level or one whose isExist is false.
        if (levelinfo != null && levelinfo.isExist) {
            SetGrid(levelinfo.mapSize);
            SetAllPrefabUI(levelinfo, CPImage[levelinfo.mapSize], CPFontSize[levelinfo.mapSize]);
            SetAllPrefabPosition(levelinfo.mapSize);
        }
    }

    //生成UI布局
    void SetGrid(int size) {
        PuzzleGird.SetGrid2D(size, size);
    }
    //生成图片ID
    void SetAllPrefabUI(LevelInfo levelinfo, Sprite bottom, int fontSize) {
        // queue is read at j * size + i into CPs[i, j]; for size 3, CPs[1, 2] shows queue[7].
        int length = levelinfo.mapSize;

        for (int j = 0; j < length; j++) {
            for (int i = 0; i < length; i++) {
                CPs[i, j].Set(length, levelinfo.queue[j * length + i].ToString(), bottom, fontSize);
            }
        }
    }
    //设置Prefab的开启生成与位置
    void SetAllPrefabPosition(int size) {
        // Walks the whole 7x7 pool, so cells left over from a larger previous map are closed.
        for (int j = 0; j < 7; j++) {
            for (int i = 0; i < 7; i++) {
                if (i < size && j < size) {
                    CPs[i, j].GetComponent<RectTransform>().anchoredPosition = PuzzleGird.GetCellPositon(i, j);
                } else {
                    CPs[i, j].Close();
                }
            }
        }
    }

    /// <summary>
    /// type 1 to 4 selects Facebook, Twitter, email or SMS. Facebook gets only the image and
    /// Twitter its own message. Email gets the shared message plus the app link, and SMS gets the
    /// same text with no image. Other values share nothing.
    /// </summary>
    void Share(int type, string screenshotPath) {
        string title = AY_Localization.GetText("CreatePuzzleShareTitle");
        string shareMessage = string.Format(AY_Localization.GetText("CreatePuzzleShareMessage"), puzzleID);

        if (type == 1) { //facebook
            AY_Share.ShareWithFacebook(screenshotPath, null);
        } else if (type == 2) { //Twitter
            string twMsg = string.Format(AY_Localization.GetText("CreatePuzzleTWShareMessage"), puzzleID);
            AY_Share.ShareWithTwitter(twMsg, screenshotPath, null);
        } else if (type == 3) { //email
            AY_Share.ShareWithEMail(title, shareMessage + " \n " + AY_Share.GetBaseShareLink("app"), screenshotPath, null);
        } else if (type == 4) { //sms
            AY_Share.ShareWithSMS(shareMessage + " \n " + AY_Share.GetBaseShareLink("app"), null, null);
        }
    }

    void BtnSMS() {
        AY_GTA.TrackeventShare("sms", "puzzle", puzzleID);
        StartCoroutine(SharePuzzle(4));
    }

    void BtnEmail() {
        AY_GTA.TrackeventShare("email", "puzzle", puzzleID);
        StartCoroutine(SharePuzzle(3));
    }

    void BtnTwitter() {
        AY_GTA.TrackeventShare("tw", "puzzle", puzzleID);
        StartCoroutine(SharePuzzle(2));
    }

    void BtnFacebook() {
        AY_GTA.TrackeventShare("fb", "puzzle", puzzleID);
        StartCoroutine(SharePuzzle(1));
    }

    IEnumerator SharePuzzle(int type) {

        // A tap during an ongoing share is dropped; the flag is cleared after the share call.
        if (isShare) yield break;

        isShare = true;

        GameObject screenshotCreaterGo = Instantiate(ScreenshotCreaterPrefab);
        PuzzleScreenshotCreater creater = screenshotCreaterGo.GetComponent<PuzzleScreenshotCreater>();
        creater.Init(createdLevel, puzzleID);

        // Fixed file name, so each share overwrites the previous image; the images folder is
        // created on first use.
        string screenshotPath = Path.Combine(AY_File.GetInternalStoragePath(), "images/create_puzzle_share_pic.png");

        string dir = Path.GetDirectoryName(screenshotPath);
        if (!Directory.Exists(dir)) {
            Directory.CreateDirectory(dir);
        }

        creater.TakeScreenshot(screenshotPath);

        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Share(type, screenshotPath);

        screenshotCreaterGo.SetActive(false);
        DestroyObject(screenshotCreaterGo);

        isShare = false;
    }

    void BtnBack() {

        CreateInputField.DeactivateInputField();

        viewManager.GotoScreenBack("HomeScreen", null);
    }

    IEnumerator TextTailAnim() {
        string text = AY_Localization.GetText("CreatePuzzle6");
        string[] tail = new string[] {
            ".",
            "..",
            "...",
        };

        int index = 0;
        // Cycles ".", "..", "..." every half second and ends on its own once the procedure leaves
        // 1.
        while (_procedure == 1) {
            CreatingText.text = text + tail[index];
            index++;
            if (index == tail.Length) {
                index = 0;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private Coroutine failedBarCoroutine;
    /// <summary>
    /// errorType 0 shows the offline text and 1 the creation failure text. A running bar animation
    /// is stopped first, so a repeated failure restarts the 5 second display instead of overlapping
    /// two fades.
    /// </summary>
    void OpenCreateFailedBar(int errorType) {

        if (errorType == 0) {
            CreateFailedBar.GetComponentInChildren<Text>().text = AY_Localization.GetText("NetUnreachable");
        } else if (errorType == 1) {
            CreateFailedBar.GetComponentInChildren<Text>().text = AY_Localization.GetText("CreatePuzzle10");
        }

        if (null != failedBarCoroutine) {
            StopCoroutine(failedBarCoroutine);
        }
        failedBarCoroutine = StartCoroutine(CreateFailedBarAnim());
    }

    /// <summary>
    /// Shows the bar, fades it in over 0.5 seconds, holds it for 5, fades it to 0.01 over 0.5 and
    /// hides it 0.6 seconds later, about 6.1 seconds in all.
    /// </summary>
    IEnumerator CreateFailedBarAnim() {

        CreateFailedBar.SetActive(true);
        CreateFailedBar.GetComponent<CanvasGroup>().alpha = 1f;
        AY_Tween.UGUIFadeFrom(CreateFailedBar, AY_Tween.Hash("alpha", 0, "time", 0.5f, "easetype", AY_Tween.EaseType.linear));

        yield return new WaitForSeconds(5f);

        AY_Tween.UGUIFadeTo(CreateFailedBar, AY_Tween.Hash("alpha", 0.01f, "time", 0.5f, "easetype", AY_Tween.EaseType.linear));
        yield return new WaitForSeconds(0.6f);
        CreateFailedBar.SetActive(false);
    }

}
