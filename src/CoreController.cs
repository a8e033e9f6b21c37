/*
 * Runs one level of a word puzzle on a hex-packed board of letters. It builds the board and the
 * answer lines from a parsed level and turns pointer drags across neighbouring cells into a
 * candidate string. That string is checked against the words not yet revealed. A matched word
 * flies into its answer boxes, its cells are emptied and the remaining letters drop within each
 * column; the level then ends, reports being stuck or carries on. Hints, solution use and solved
 * state are kept per game mode as an underscore-separated record that is merged on each save. An
 * optional guide hand replays computed solution paths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using SimpleJSON;
using RalbeVex.Public;

/// <summary>
/// Fields marked NonSerialized are set or subscribed by callers at run time. The serialized ones
/// are tuned in the Inspector and can override the initial values written here.
/// </summary>
public class CoreController : MonoBehaviour {
    [SerializeField]
    private bool m_RestrictAnswerFsize;
    [SerializeField]
    private Vector2 m_CharBoxSize = new Vector2(850f, 850f);

    [SerializeField]
    private CharButtonPool m_CharButtonPool;
    [SerializeField]
    private GameObject m_CharContainer;
    [SerializeField]
    private GameObject m_AnswerContainer;
    [SerializeField]
    private GameObject m_AnswerCharPrefab;
    [SerializeField]
    private Transform m_AnimLayer;
    [SerializeField]
    private GameObject m_GuideHandPrefab;
    [SerializeField]
    private float[] m_GuideHandSize;
    [SerializeField]
    private LayoutParam[] m_LayoutParams = new LayoutParam[] {
        new LayoutParam("1-1", 0, new Vector2(10f, 10f), new Vector2(10f, 10f), new Vector2(0f, 0f)),
        new LayoutParam("2-2", 6, new Vector2(416f, 416f), new Vector2(144f, 144f), new Vector2(166f, 0f)),
        new LayoutParam("3-3", 10, new Vector2(272f, 272f), new Vector2(112f, 112f), new Vector2(130f, 136f)),
        new LayoutParam("4-4", 12, new Vector2(196f, 196f), new Vector2(86f, 86f), new Vector2(96f, 104f)),
        new LayoutParam("5-5", 14, new Vector2(158f, 158f), new Vector2(74f, 74f), new Vector2(81f, 93f)),
        new LayoutParam("6-6", 16, new Vector2(126f, 126f), new Vector2(58f, 58f), new Vector2(65f, 69f)),
        new LayoutParam("7-7", 18, new Vector2(110f, 110f), new Vector2(50f, 50f), new Vector2(54f, 62f))
    };
    public LayoutParam[] layoutParams {
        get { return m_LayoutParams; }
    }

    [SerializeField]
    private CharStyle m_CharStyle = new CharStyle();
    [SerializeField]
    private AnswerCharStyle m_AnswerCharStyle = new AnswerCharStyle();

    [SerializeField]
    private TweenParam m_TweenParam = new TweenParam();
    public TweenParam tweenParam {
        get { return m_TweenParam; }
    }

    [SerializeField]
    private AnimParam m_AnimParam = new AnimParam();

    /// <summary>
    /// Receives the path index of the cell that becomes current: 0 for the first press, rising as
    /// the drag grows and falling back when it is undone.
    /// </summary>
    [System.NonSerialized]
    public System.Action<int> CharPressedSoundAction;
    /// <summary>
    /// Receives the count of unrevealed words including the one just matched, so the last word
    /// gives 1; every call made here passes false for the bool.
    /// </summary>
    [System.NonSerialized]
    public System.Action<int, bool> WordRightSoundAction;
    [System.NonSerialized]
    public GameMode gameMode;
    [System.NonSerialized]
    public bool isNewLevel;

    /// <summary>
    /// Raised after a right word when unrevealed words remain and LevelFactory.ifMapStuck returns
    /// true for the board after the fall.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent onStuck = new UnityEvent();
    /// <summary>
    /// Raised when OnErrorAnswer counts the third wrong selection made of a single cell.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent onCharClickOver = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent onWordRight = new UnityEvent();
    [System.NonSerialized]
    public UnityEvent onLevelUp = new UnityEvent();
    /// <summary>
    /// Raised whenever pressedString may have changed, including when it is cleared.
    /// </summary>
    [System.NonSerialized]
    public UnityEvent onPressedStrChanged = new UnityEvent();
    /// <summary>
    /// Carries the word index once the letter at the word's last position lands in its box.
    /// </summary>
    [System.NonSerialized]
    public WordRevealedEvent onWordRevealed = new WordRevealedEvent();
    /// <summary>
    /// Carries the word index and the letter's CharIndex as each letter lands.
    /// </summary>
    [System.NonSerialized]
    public LetterRevealedEvent onLetterRevealed = new LetterRevealedEvent();

    /// <summary>
    /// Counts finished selections, right or wrong, since InitLevel.
    /// </summary>
    [System.NonSerialized]
    public int TryPressCount;

    /// <summary>
    /// Yields frameCount null frames, so 1 runs the action on the next frame and 0 runs it as soon
    /// as the coroutine starts.
    /// </summary>
    IEnumerator ToWaitForFramesDo(int frameCount, System.Action action) {
        while (frameCount-- > 0)
            yield return null;
        action();
    }

    void WaitForFramesDo(int frameCount = 1, System.Action action = null) {
        StartCoroutine(ToWaitForFramesDo(frameCount, action));
    }

    IEnumerator ToWaitForSecondsDo(float seconds, System.Action action) {
        yield return new WaitForSeconds(seconds);
        action();
    }

    void WaitForSecondsDo(float seconds = 1.0f, System.Action action = null) {
        StartCoroutine(ToWaitForSecondsDo(seconds, action));
    }

    /// <summary>
    /// Polled every frame because the release is read from global input, not from a button;
    /// OnFinishSelect does nothing unless a drag is active.
    /// </summary>
    void Update() {
        OnFinishSelect();
    }

    /// <summary>
    /// False while a matched word animates; together with isMoving it blocks new drags until
    /// OnRightAnswer finishes.
    /// </summary>
    private bool canSwipeChar = true;
    /// <summary>
    /// True from the first press of a drag until OnErrorAnswer or OnRightAnswer settles it; pointer
    /// enters only extend the path while it is set.
    /// </summary>
    bool isMoving = false;
    int clickCount = 0;
    /// <summary>
    /// Board size whose buttons are laid out now; -1 makes the first LayoutCharButtons take buttons
    /// from the pool.
    /// </summary>
    private int lastMapSize = -1;
    /// <summary>
    /// Cells of the current drag in press order as (row, column); the last entry equals
    /// currPressedButtonPos.
    /// </summary>
    List<CharVector2> pressedButtons = new List<CharVector2>();
    /// <summary>
    /// (-1, -1) means no drag has started.
    /// </summary>
    CharVector2 currPressedButtonPos = new CharVector2(-1, -1);
    /// <summary>
    /// The cell before the current one, used to detect a step back; (-1, -1) when the path has one
    /// cell or none.
    /// </summary>
    CharVector2 lastPressedButtonPos = new CharVector2(-1, -1);

    private List<GameObject> answerLines = new List<GameObject>();
    /// <summary>
    /// Every answer box, including inactive characters and space boxes, in creation order.
    /// </summary>
    private List<AnswerBox> allAnswerBoxes = new List<AnswerBox>();
    /// <summary>
    /// Per word, only the playable boxes, so answerBoxes[i][j] matches answerInfos[i][j].
    /// </summary>
    private List<List<AnswerBox>> answerBoxes = new List<List<AnswerBox>>();

    /// <summary>
    /// Per word, only the characters listed in charIndicesInOrig. OnRightAnswer reveals all letters
    /// of a word together, so element 0 stands for the whole word.
    /// </summary>
    private List<List<AnswerInfo>> answerInfos = new List<List<AnswerInfo>>();
    /// <summary>
    /// Per word, every character of the original word; those not in charIndicesInOrig are inactive.
    /// Playable entries are the same objects as in answerInfos.
    /// </summary>
    private List<List<AnswerInfo>> allAnswerInfos = new List<List<AnswerInfo>>();

    /// <summary>
    /// Snapshot of the path's letters. OnFinishSelect clears it without touching pressedButtons,
    /// which the right-answer animation still reads.
    /// </summary>
    private string _pressedString = string.Empty;

    /// <summary>
    /// Losing focus ends any drag one frame later, as if the pointer had been released, through
    /// OnFinishSelect(true).
    /// </summary>
    private void OnApplicationFocus(bool isFocus) {
        if (!isFocus) {
            WaitForFramesDo(1, () => {
                OnFinishSelect(true);
            });
        }
    }

    /// <summary>
    /// Copies the sprites of this size's layout entry into the shared styles that
    /// SetCharButtonsInfo and SetAllAnswerBoxInfo hand to buttons and boxes; mapSize must be
    /// between 1 and the array length.
    /// </summary>
    private void InitSprites(int mapSize) {
        LayoutParam param = m_LayoutParams[mapSize - 1];
        m_CharStyle.background = param.charNormal;
        m_CharStyle.pressedBackground = param.charSelected;

        m_AnswerCharStyle.background = param.answerBg;
        m_AnswerCharStyle.hintedBackground = param.answerHinted;
        m_AnswerCharStyle.revealedBackground = param.answerRevealed;
    }

    /// <summary>
    /// Must run once before any level is shown. With RestrictAnswerFsize on, entry 2 gets 170 × 112
    /// / 272 = 70 as its answer font size.
    /// </summary>
    public void Init() {
        if (m_RestrictAnswerFsize) {
            for (int i = 0; i < m_LayoutParams.Length; i++) {
                m_AnswerCharStyle.fontSizes[i] = Mathf.RoundToInt(m_CharStyle.fontSizes[i] *
                    m_LayoutParams[i].answerSize.x / m_LayoutParams[i].charSize.x);
            }
        }
        // Each pooled button is named "rc" from its index on a 7-wide grid, e.g. index 10 becomes
        // "13". Every lookup in this class parses that name back into row and column, so only
        // boards up to 7 by 7 find their buttons.
        P_PoolHelper.InitPool(m_CharButtonPool, 49);
        for (int i = 0; i < m_CharButtonPool.Count; i++) {
            CharButton charButtonPre = m_CharButtonPool.Pool[i].GetComponent<CharButton>();
            string charButtonPos = (i / 7).ToString() + (i % 7).ToString();
            charButtonPre.name = charButtonPos;
            charButtonPre.HoverArea.name = charButtonPos;
            charButtonPre.ClickArea.name = charButtonPos;
            CharButton CBInstance = m_CharButtonPool.Pool[i].GetComponent<CharButton>();
            // Pressing either area starts a drag; entering the hover area extends one or, with the
            // button held, starts one.
            CBInstance.ClickArea.Add<string>(OnCharBtnClick, charButtonPre.name, P_EventType.OnDown);
            CBInstance.HoverArea.Add<string>(OnCharBtnClick, charButtonPre.name, P_EventType.OnDown);
            CBInstance.HoverArea.Add<string>(OnCharBtnPointerEnter, charButtonPre.name, P_EventType.OnEnter);
        }
    }

    /// <summary>
    /// Runs after CharFall. Buttons stay in place and read their new letter from map by their row
    /// and column name. Buttons already empty are skipped, and those the fall emptied are disabled.
    /// </summary>
    public void UpdateCBCharacter() {
        for (int i = 0; i < allCharButtons.Length; i++) {
            if (allCharButtons[i].Character.text != LevelInfo.NULL_CHAR.ToString()) {
                allCharButtons[i].Character.text = map[int.Parse(allCharButtons[i].name[0].ToString()),
                    int.Parse(allCharButtons[i].name[1].ToString())].ToString();
                if (allCharButtons[i].Character.text == LevelInfo.NULL_CHAR.ToString()) {
                    allCharButtons[i].CharacterButtonDisable();
                }
            }
        }
    }

    /// <summary>
    /// Shrinks each button that still shows a letter to zero scale.
    /// </summary>
    public void PlayCharExitAnim() {
        for (int i = 0; i < allCharButtons.Length; i++) {
            if (allCharButtons[i].Character.text != LevelInfo.NULL_CHAR.ToString()) {
                RectTweenHelper.Tween(allCharButtons[i].GetComponent<RectTransform>(), Vector2.zero, RectTweenType.LocalScale,
                    -1f, AY_Tween.EaseType.linear, -1f, null, null);
            }
        }
    }

    /// <summary>
    /// Starts a drag on the pressed cell. It is ignored while the board is locked, while a word
    /// animates or while a drag is already active. Any running guide animation is paused first so
    /// it does not overlap the player's path.
    /// </summary>
    public void OnCharBtnClick(string pos) {
        if (!IsInteractable()) {
            return;
        }
        if (!canSwipeChar || isMoving) {
            return;
        }
        if (currPressedButtonPos.x == -1 && currPressedButtonPos.y == -1) {
            PauseSimulatePlay();
            isMoving = true;
            AudioOnCBClicks(0);
            FindCharBtn(pos).OnEffectivePress();
            var x = int.Parse(pos[0].ToString());
            var y = int.Parse(pos[1].ToString());
            CharVector2.Set(currPressedButtonPos, x, y);
            pressedButtons.Add(new CharVector2(x, y));
            DisplayPressedText();
        }
    }

    /// <summary>
    /// Extends, shortens or ignores the drag when the pointer enters cell pos. A cell is added only
    /// if it is a hex neighbour of the current cell and not yet in the path. Entering the previous
    /// cell undoes the last step instead: with path (0,0) to (0,1), re-entering (0,0) removes
    /// (0,1). With no drag active, entering while the left button is held starts one.
    /// </summary>
    void OnCharBtnPointerEnter(string pos) {
        if (!IsInteractable()) {
            return;
        }
        if (!canSwipeChar) {
            return;
        }
        if (isMoving) {
            if (currPressedButtonPos.x != -1 || currPressedButtonPos.y != -1) {
                var targetBtn = FindCharBtn(pos);
                var x = int.Parse(pos[0].ToString());
                var y = int.Parse(pos[1].ToString());
                bool isPerfect = true;
                // ifNear keeps row and column each within 1, which still admits eight cells;
                // FilterTwoDirections drops the two diagonals that are not neighbours in the
                // column-shifted layout.
                if (ifNear(x, currPressedButtonPos.x) && ifNear(y, currPressedButtonPos.y) &&
                    FilterTwoDirections(x, y)) {
                    // Step back: the sound gets the index of the cell that becomes current, which
                    // is Count - 2 before the removal.
                    if (x == lastPressedButtonPos.x && y == lastPressedButtonPos.y) {
                        isPerfect = false;
                        if (pressedButtons.Count > 1) {
                            AudioOnCBClicks(pressedButtons.Count - 2);
                            var lastBtnPos = pressedButtons[pressedButtons.Count - 1].x + "" + pressedButtons[pressedButtons.Count - 1].y;
                            var lastBtn = FindCharBtn(lastBtnPos);
                            lastBtn.OnCancelPress();
                            pressedButtons.RemoveAt(pressedButtons.Count - 1);
                            CharVector2.Set(currPressedButtonPos, pressedButtons[pressedButtons.Count - 1]);
                            if (pressedButtons.Count > 1)
                                CharVector2.Set(lastPressedButtonPos, pressedButtons[pressedButtons.Count - 2]);
                            else
                                CharVector2.Set(lastPressedButtonPos, -1, -1);
                            DisplayPressedText();
                        }
                    } else {
                        // Any other neighbour is accepted only if the path has not visited it.
                        isPerfect = !IsPressed(x, y);
                    }
                } else {
                    isPerfect = false;
                }
                if (isPerfect) {
                    // The sound index equals the position the new cell takes in the path.
                    AudioOnCBClicks(pressedButtons.Count);
                    CharVector2.Set(lastPressedButtonPos, currPressedButtonPos);
                    CharVector2.Set(currPressedButtonPos, x, y);
                    pressedButtons.Add(new CharVector2(x, y));
                    targetBtn.OnEffectivePress();
                    DisplayPressedText();
                }
            }
        } else {
            if (Input.GetMouseButton(0)) {
                OnCharBtnClick(pos);
            }
        }
    }

    /// <summary>
    /// Linear search by the "rc" name; returns null when no button in allCharButtons has it.
    /// </summary>
    CharButton FindCharBtn(string pos) {
        for (int i = 0; i < allCharButtons.Length; i++) {
            if (allCharButtons[i].name == pos) {
                return allCharButtons[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup from numbers: (1, 2) becomes "12".
    /// </summary>
    public CharButton FindCharBtn(int x, int y) {
        string pos = x.ToString() + y.ToString();
        for (int i = 0; i < allCharButtons.Length; i++) {
            if (allCharButtons[i].name == pos) {
                return allCharButtons[i];
            }
        }
        return null;
    }

    private bool ifNear(int a, int b) {
        return Mathf.Abs(a - b) <= 1;
    }

    /// <summary>
    /// Searches the path newest first; keeps a drag from revisiting a cell.
    /// </summary>
    private bool IsPressed(int x, int y) {
        for (int i = pressedButtons.Count - 1; i >= 0; i--) {
            if (pressedButtons[i].x == x && pressedButtons[i].y == y) return true;
        }
        return false;
    }

    /// <summary>
    /// Settles a drag when the left button is released or when ignoreInput forces it. The board is
    /// locked first and unlocked by OnErrorAnswer or at the end of OnRightAnswer. The string counts
    /// only if it equals an unrevealed word. In guided play with checkSolution set, the path must
    /// also match the shown solution, and short-circuiting evaluates SolutionEqual only in that
    /// case.
    /// </summary>
    public void OnFinishSelect(bool ignoreInput = false) {
        if (isMoving && canSwipeChar) {
            if (Input.GetMouseButtonUp(0) || ignoreInput) {
                TryPressCount++;
                interactable = false;
                int answerIdx = GetRightAnswerIndex(pressedString);
                if (answerIdx > -1) {
                    if (!checkSolution || !simulatePlaying ||
                        (tutorialSln != null && tutorialSln.Count > 0 && SolutionEqual(pressedButtons))) {
                        List<int> unrevealedIndices = new List<int>();
                        GetUnrevealedAnswerIndices(ref unrevealedIndices);
                        // Counted before OnRightAnswer marks the word revealed, so it includes the
                        // word just found: with one word left the sound gets 1.
                        AudioOnRightAnswer(unrevealedIndices.Count);
                        StartCoroutine(OnRightAnswer(answerIdx));
                    } else {
                        OnErrorAnswer();
                        ResumeSimulatePlay();
                    }
                } else {
                    OnErrorAnswer();
                    ResumeSimulatePlay();
                }
                // The positions and the string are cleared here, but pressedButtons is not.
                // OnRightAnswer still needs it for the flight and the fall, and OnErrorAnswer has
                // already cleared it.
                CharVector2.Set(currPressedButtonPos, -1, -1);
                CharVector2.Set(lastPressedButtonPos, -1, -1);
                _pressedString = string.Empty;
                DisplayPressedText(false);
            }
        }
    }

    /// <summary>
    /// Each cell of the current solution entry removes at most one equal cell from a copy of the
    /// path. The result is true only when no path cell is left over; on success m_solutionIndex
    /// moves on to the next entry.
    /// </summary>
    private bool SolutionEqual(List<CharVector2> pressedButtons) {
        if (tutorialSln == null || tutorialSln.Count == 0) {
            return false;
        }
        var comparedPressedButtons = new List<CharVector2>(pressedButtons);
        if (tutorialSln.Count > 0) {
            for (int i = 0; i < tutorialSln[m_solutionIndex].Count; i++) {
                for (int j = 0; j < comparedPressedButtons.Count; j++) {
                    if (comparedPressedButtons[j].x == tutorialSln[m_solutionIndex][i].x &&
                        comparedPressedButtons[j].y == tutorialSln[m_solutionIndex][i].y) {
                        comparedPressedButtons.RemoveAt(j);
                        break;
                    }
                }
            }
            if (comparedPressedButtons.Count != 0) {
                return false;
            } else {
                m_solutionIndex++;
            }
        }
        return true;
    }

    /// <summary>
    /// Releases every pressed button with its cancel tween, then ends the drag and unlocks the
    /// board. A wrong selection of exactly one cell raises clickCount, which stops at 4, so
    /// onCharClickOver fires once, when it reaches 3.
    /// </summary>
    void OnErrorAnswer() {
        for (int i = 0; i < pressedButtons.Count; i++) {
            CharButton btn = FindCharBtn(pressedButtons[i].x, pressedButtons[i].y);
            btn.OnCancelPress();
            btn.TweenOnCancelPress();
        }
        if (pressedButtons.Count == 1 && clickCount < 4) {
            clickCount++;
            if (clickCount == 3) {
                onCharClickOver.Invoke();
            }
        }
        pressedButtons.Clear();
        isMoving = false;
        interactable = true;
    }

    /// <summary>
    /// Plays a matched word through to the next state. The word is marked revealed first, so the
    /// save, IsAllAnswerRight and IsStuck all see it. Letters fly into the boxes before CharFall
    /// empties their cells, and pressedButtons is cleared only after both, since both read it.
    /// </summary>
    IEnumerator OnRightAnswer(int answerIdx) {
        canSwipeChar = false;
        // 改变状态
        for (int i = 0; i < answerInfos[answerIdx].Count; i++) {
            answerInfos[answerIdx][i].revealed = true;
        }
        if (!recordInfo.isSolved) {
            SaveRecordInfo();
        }
        // 表现
        onWordRight.Invoke();
        yield return StartCoroutine(PressedCharBtnToAnswerBox(answerIdx));
        yield return StartCoroutine(CharFall());
        // After the fall tweens, buttons return under the board container and take their letters
        // from the updated map.
        for (int i = 0; i < allCharButtons.Length; i++) {
            allCharButtons[i].ResetAfterTween(m_CharContainer.transform);
        }
        UpdateCBCharacter();
        pressedButtons.Clear();
        yield return new WaitForSeconds(0.3f);
        isMoving = false;
        interactable = true;
        canSwipeChar = true;
        if (IsAllAnswerRight()) {
            OnWinSaveRecordInfo();
            onLevelUp.Invoke();
            // Solution mode disabled the triggers of cells off the shown path; the win turns them
            // all back on.
            if (inSolution) {
                SetCharButtonEnable();
            }
        } else {
            if (IsStuck()) {
                onStuck.Invoke();
            } else {
                ResumeSimulatePlay();
            }
        }
    }

    /// <summary>
    /// Turns the triggers back on for every cell of the board.
    /// </summary>
    void SetCharButtonEnable() {
        for (int i = 0; i < levelInfo.mapSize; i++) {
            for (int j = 0; j < levelInfo.mapSize; j++) {
                var charBtn = FindCharBtn(i + "" + j);
                charBtn.SetTriggerEnable();
            }
        }
    }

    /// <summary>
    /// True when no word is unrevealed, which includes a level with no words.
    /// </summary>
    public bool IsAllAnswerRight() {
        List<int> unrevealedIndices = new List<int>();
        GetUnrevealedAnswerIndices(ref unrevealedIndices);
        if (unrevealedIndices.Count < 1) return true;
        return false;
    }

    /// <summary>
    /// Checked on the board after the fall, against the text of the words not yet revealed.
    /// </summary>
    private bool IsStuck() {
        List<int> unrevealedIndices = new List<int>();
        GetUnrevealedAnswerIndices(ref unrevealedIndices);
        List<string> unrevealedWords = new List<string>();
        foreach (var idx in unrevealedIndices) {
            unrevealedWords.Add(_levelInfo.words[idx]);
        }
        return LevelFactory.ifMapStuck(map, _levelInfo.mapSize, unrevealedWords);
    }

    /// <summary>
    /// Sends the i-th pressed button to the i-th playable box of the word, one every
    /// charRevealInterval seconds. With auto scale the letter shrinks by the ratio of the box's
    /// preferred size to the first button's, e.g. a 112-wide box and a 272-wide button give about
    /// 0.41; otherwise toAnswerBoxCharScale is used.
    /// </summary>
    IEnumerator PressedCharBtnToAnswerBox(int answerIdx) {
        List<AnswerBox> selectedBoxes = new List<AnswerBox>(answerBoxes[answerIdx]);
        Vector3 toScale;
        if (m_AnimParam.toAnswerBoxAutoScale) {
            toScale = new Vector3(selectedBoxes[0].preferredWidth / allCharButtons[0].preferredWidth,
                selectedBoxes[0].preferredHeight / allCharButtons[0].preferredHeight, 1f);
        } else {
            toScale = m_AnimParam.toAnswerBoxCharScale;
        }

        for (int i = 0; i < pressedButtons.Count; i++) {
            CharButton charBtn = FindCharBtn(pressedButtons[i].x + "" + pressedButtons[i].y);
            charBtn.StopAllCoroutines();
            StartCoroutine(AnswerBoxToOpen(selectedBoxes[i]));
            CharIntoBoxTween(charBtn, selectedBoxes[i], toScale);
            yield return new WaitForSeconds(m_TweenParam.charRevealInterval);
        }
    }

    /// <summary>
    /// The box opens as the flying letter arrives, charRevealTime after the flight starts.
    /// </summary>
    IEnumerator AnswerBoxToOpen(AnswerBox answerBox) {
        yield return new WaitForSeconds(m_TweenParam.charRevealTime);
        answerBox.ToOpen(m_AnimParam.reavealAnswerUseAnim);
    }

    /// <summary>
    /// Fires the letter event on arrival. The word event follows for the letter whose index reaches
    /// the word's last position, e.g. index 3 of a 4-letter word.
    /// </summary>
    IEnumerator HandleCharIntoBoxTween(int wordIdx, int letterIdx) {
        yield return new WaitForSeconds(m_TweenParam.charRevealTime);
        onLetterRevealed.Invoke(wordIdx, letterIdx);

        string word = _levelInfo.words[wordIdx];
        if (letterIdx >= word.Length - 1) {
            onWordRevealed.Invoke(wordIdx);
        }
    }

    /// <summary>
    /// The box is parented to the animation layer only to read its position in that layer's space,
    /// because SetParent keeps the world position; it is then put back, and the button tweens
    /// inside the same layer to that point.
    /// </summary>
    void CharIntoBoxTween(CharButton charBtn, AnswerBox answerBox, Vector3 toScale) {
        var parent = answerBox.transform.parent;
        answerBox.transform.SetParent(m_AnimLayer.transform);
        var rt = answerBox.GetComponent<RectTransform>();
        Vector3 destPos = rt.localPosition;
        answerBox.transform.SetParent(parent);

        charBtn.TweenOnToAnswerBox(destPos, toScale, m_TweenParam.charRevealTime, m_AnimLayer.transform);
        StartCoroutine(HandleCharIntoBoxTween(answerBox.WordIndex, answerBox.CharIndex));
    }

    //---------------------------CharFall-----------------------------------
    IEnumerator CharFall() {
        // Empties the matched cells in map. Within each column it then swaps each gap with the
        // nearest letter at a higher row, so letters drop toward row 0, which SetCBPosition places
        // lowest. For a column holding A, empty, B in rows 0 to 2, the gap at row 1 swaps with B
        // to give A, B, empty, and B's button tweens to row 1's position. With no letter above a
        // gap, i is pushed past the end to close that column.
        bool ifFall = false;
        for (int i = 0; i < pressedButtons.Count; i++) {
            map[pressedButtons[i].x, pressedButtons[i].y] = LevelInfo.NULL_CHAR;
        }
        for (int j = 0; j < _levelInfo.mapSize; j++) {
            for (int i = 0; i < _levelInfo.mapSize - 1; i++) {
                if (map[i, j] == LevelInfo.NULL_CHAR) {
                    for (int nextPos = i + 1; nextPos < _levelInfo.mapSize; nextPos++) {
                        if (map[nextPos, j] != LevelInfo.NULL_CHAR) {
                            ifFall = true;
                            char temp = map[nextPos, j];
                            map[nextPos, j] = map[i, j];
                            map[i, j] = temp;
                            CharButton charBtnLast = FindCharBtn(nextPos, j);
                            Vector3 fallToPos = FindCharBtn(i, j).mPos;
                            charBtnLast.TweenOnFall(fallToPos, m_TweenParam.charFallTime, m_AnimLayer.transform);
                            break;
                        } else {
                            if (nextPos == _levelInfo.mapSize - 1) {
                                i = _levelInfo.mapSize;
                            }
                        }
                    }
                }
            }
        }
        // The wait is charFallTime if anything moved, else charRevealTime.
        if (ifFall) {
            yield return new WaitForSeconds(m_TweenParam.charFallTime);
        } else {
            yield return new WaitForSeconds(m_TweenParam.charRevealTime);
        }
    }

    /// <summary>
    /// Returns the first unrevealed word equal to the string, or -1. With a repeated word, the
    /// earlier unrevealed copy is taken first.
    /// </summary>
    private int GetRightAnswerIndex(string word) {
        int index = -1;
        List<int> unrevealedIndices = new List<int>();
        GetUnrevealedAnswerIndices(ref unrevealedIndices);
        for (int i = 0; i < _levelInfo.words.Length; i++) {
            if (word == _levelInfo.words[i] && unrevealedIndices.IndexOf(i) > -1) {
                index = i;
                break;
            }
        }
        return index;
    }

    private void OpenCharLayoutConstraint() {}

    /// <summary>
    /// Yielding a plain value waits one frame in a Unity coroutine, so SetPos is called on each
    /// button a frame after the layout.
    /// </summary>
    private IEnumerator CloseCharLayoutConstraint() {
        yield return 10;
        for (int i = 0; i < allCharButtons.Length; i++) {
            allCharButtons[i].SetPos();
        }
    }

    /// <summary>
    /// A new board size returns all buttons to the pool and takes those named "00" up to row and
    /// column n - 1 from it; the same size reuses allCharButtons. Array index is row × n + column,
    /// e.g. on a 4 by 4 board index 6 is row 1, column 2.
    /// </summary>
    private void LayoutCharButtons() {
        if (_levelInfo.mapSize != lastMapSize) {
            P_PoolHelper.BackToPool(m_CharButtonPool);
            lastMapSize = _levelInfo.mapSize;
            OpenCharLayoutConstraint();
            allCharButtons = new CharButton[_levelInfo.mapSize * _levelInfo.mapSize];
            for (int i = 0; i < _levelInfo.mapSize; i++) {
                for (int j = 0; j < _levelInfo.mapSize; j++) {
                    int index = i * _levelInfo.mapSize + j;
                    string pos = i.ToString() + j.ToString();
                    GameObject charButtonInstance = null;
                    for (int k = 0; k < m_CharButtonPool.Count; k++) {
                        if (m_CharButtonPool.Pool[k].name == pos) {
                            charButtonInstance = m_CharButtonPool.Pool[k];
                            break;
                        }
                    }
                    charButtonInstance.SetActive(true);
                    charButtonInstance.transform.SetParent(m_CharContainer.transform, true);
                    charButtonInstance.transform.localScale = Vector3.one;
                    SetCBPosition(charButtonInstance, i, j);
                    allCharButtons[index] = charButtonInstance.GetComponent<CharButton>();
                }
            }
        } else {
            OpenCharLayoutConstraint();
            for (int i = 0; i < allCharButtons.Length; i++) {
                // Moving every button out and back in array order re-appends them to the
                // container, so their sibling order follows the array again.
                allCharButtons[i].transform.SetParent(m_AnimLayer.transform, true);
            }
            for (int i = 0; i < allCharButtons.Length; i++) {
                allCharButtons[i].gameObject.SetActive(true);
                allCharButtons[i].transform.SetParent(m_CharContainer.transform, true);
                allCharButtons[i].transform.localScale = Vector3.one;
                SetCBPosition(allCharButtons[i].gameObject, Mathf.FloorToInt(i / _levelInfo.mapSize), Mathf.FloorToInt(i % _levelInfo.mapSize));
            }
        }
        StartCoroutine(CloseCharLayoutConstraint());
    }

    private IEnumerator AutoEnable(float delay) {
        yield return new WaitForSeconds(delay);
        interactable = true;
    }

    private Coroutine enterAnimCoroutine;

    /// <summary>
    /// Locks the board while buttons pop in one by one. The stagger spreads charInitTimeAll minus
    /// one button's charInitTime over all buttons: with the defaults on a 3 by 3 board, (0.6 -
    /// 0.15) / 9 = 0.05 s each. Empty cells skip the tween but keep their slot. After the last one
    /// it waits charInitTime plus 0.1 s, runs the callback, then unlocks.
    /// </summary>
    IEnumerator CharEnterAnim(System.Action callback = null) {
        interactable = false;
        float interval = (m_TweenParam.charInitTimeAll - m_TweenParam.charInitTime) / allCharButtons.Length ;
        int curr = 0 ;
        while (curr < allCharButtons.Length) {
            yield return new WaitForSeconds(interval) ;
            if (allCharButtons[curr].Character.text != LevelInfo.NULL_CHAR.ToString()) {
                allCharButtons[curr].TweenOnInit();
            }
            curr++ ;
        }
        yield return new WaitForSeconds(m_TweenParam.charInitTime + 0.1f) ;
        if (callback != null) {
            callback();
        }
        interactable = true;
    }

    /// <summary>
    /// Reset passes its callback here, so UseSolution's guide starts only after the entrance ends.
    /// </summary>
    public void PlayCharEnterAnim(System.Action callback = null) {
        StartCoroutine(CharEnterAnim(callback));
    }

    /// <summary>
    /// Gives each button its letter from map by its name, plus the style and cell size for this
    /// board size; empty cells are disabled.
    /// </summary>
    void SetCharButtonsInfo() {
        for (int i = 0; i < allCharButtons.Length; i++) {
            string ch = map[int.Parse(allCharButtons[i].name[0].ToString()), int.Parse(allCharButtons[i].name[1].ToString())].ToString();
            m_CharStyle.fontSize = m_CharStyle.fontSizes[_levelInfo.mapSize - 1];
            allCharButtons[i].Init(_levelInfo.mapSize, ch, m_CharStyle, m_LayoutParams[_levelInfo.mapSize - 1].charSize);
            if (allCharButtons[i].Character.text == LevelInfo.NULL_CHAR.ToString()) {
                allCharButtons[i].CharacterButtonDisable();
            }
        }
    }

    /// <summary>
    /// Reapplies the hinted look to playable boxes whose letter is hinted in answerInfos.
    /// </summary>
    private void SetActiveAnswerBoxesState() {
        for (int i = 0; i < answerBoxes.Count; i++) {
            for (int j = 0; j < answerBoxes[i].Count; j++) {
                if (answerBoxes[i][j].CharIndex > -1 && answerInfos[i][j].hinted) {
                    HintAnswerBox(answerBoxes[i][j]);
                }
            }
        }
    }

    void HintAnswerBox(AnswerBox box) {
        box.ToHinted();
    }

    /// <summary>
    /// Fills each box whose CharIndexOfAll is not negative. On reset the boxes already exist and
    /// are only closed again. Otherwise each gets its character and a width from the layout entry:
    /// punctuation is narrowed by punctuationSize.x (112 becomes 56 with the default half) and
    /// NULL_CHAR by spaceSize.x. Boxes whose CharIndex is negative get the inactive display.
    /// </summary>
    private void SetAllAnswerBoxInfo(bool inReset = false) {
        for (int i = 0; i < allAnswerBoxes.Count; i++) {
            if (allAnswerBoxes[i].CharIndexOfAll > -1) {
                if (inReset) {
                    allAnswerBoxes[i].ToCloseInReset();
                } else {
                    int wordIdx = allAnswerBoxes[i].WordIndex;
                    int charIdxOfAll = allAnswerBoxes[i].CharIndexOfAll;
                    string value = allAnswerInfos[wordIdx][charIdxOfAll].value;
                    int paramIdx = _levelInfo.mapSize - 1;
                    LayoutParam lp = m_LayoutParams[paramIdx];
                    Vector2 answerCharSize = lp.answerSize;
                    if (LevelInfo.PUNCTUATION_SET.Contains(value)) {
                        answerCharSize.x = answerCharSize.x * lp.punctuationSize.x;
                    } else if (value == LevelInfo.NULL_CHAR.ToString()) {
                        answerCharSize.x = answerCharSize.x * lp.spaceSize.x;
                    }
                    m_AnswerCharStyle.fontSize = m_AnswerCharStyle.fontSizes[paramIdx];
                    allAnswerBoxes[i].Init(value, _levelInfo.mapSize, m_AnswerCharStyle, answerCharSize);
                    if (allAnswerBoxes[i].CharIndex < 0) {
                        allAnswerBoxes[i].SetInactiveDisplay();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns the vertical layout on for five frames so it can place the answer lines, then off
    /// again so their positions stay fixed.
    /// </summary>
    public void RebuildAnswerLayout() {
        m_AnswerContainer.GetComponent<VerticalLayoutGroup>().enabled = true;
        WaitForFramesDo(5, () => {
            m_AnswerContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
        });
    }

    /// <summary>
    /// Builds one horizontal line for the given words. beginWordIdx is a running word index shared
    /// across lines and advanced once per word, so answerBoxes gains one list per word in word
    /// order. Every character gets a box, but only positions listed in charIndicesInOrig get a
    /// CharIndex and join answerBoxes. Between words, a space box answerSize.x × spaceSize.x wide
    /// is added, one spacing narrower when the previous word ends in punctuation.
    /// </summary>
    void GenerateAnswerLine(List<List<AnswerInfo>> wordsInLine, ref int beginWordIdx, int paramIdx) {
        GameObject lineGObj = new GameObject("AnswerLine");
        HorizontalLayoutGroup layout = lineGObj.AddComponent<HorizontalLayoutGroup>();
        lineGObj.transform.SetParent(m_AnswerContainer.transform, true);
        lineGObj.transform.localScale = Vector3.one;
        LayoutElement le = lineGObj.AddComponent<LayoutElement>();
        layout.childAlignment = TextAnchor.MiddleCenter;
        layout.childForceExpandWidth = false;
        layout.childForceExpandHeight = false;
        layout.spacing = m_LayoutParams[paramIdx].spacing.x;
        answerLines.Add(lineGObj);

        // Minimum line width: each box adds its width plus spacing, one spacing is taken back per
        // word, and the space box adds its width. For a 3-letter word followed by another at entry
        // 2: 3 × (112 + 130) − 130 + 112 = 708 so far.
        float sumWidth = 0f;
        for (int k = 0; k < wordsInLine.Count; k++) {
            answerBoxes.Add(new List<AnswerBox>());
            List<AnswerInfo> wordAInfo = wordsInLine[k];
            List<int> indices = new List<int>(_levelInfo.charIndicesInOrig[beginWordIdx]);
            int commCount = -1;
            GameObject charGObj;
            AnswerBox answerBox = null;
            for (int j = 0; j < wordAInfo.Count; j++) {
                charGObj = Instantiate(m_AnswerCharPrefab);
                charGObj.transform.SetParent(lineGObj.transform, true);
                charGObj.transform.localScale = Vector3.one;
                charGObj.name = allAnswerInfos[beginWordIdx][j].value;
                answerBox = charGObj.GetComponent<AnswerBox>();
                answerBox.WordIndex = beginWordIdx;
                answerBox.CharIndexOfAll = j;
                if (indices.IndexOf(j) > -1) {
                    commCount++;
                    answerBox.CharIndex = commCount;
                    answerBoxes[beginWordIdx].Add(answerBox);
                }
                allAnswerBoxes.Add(answerBox);
                sumWidth += m_LayoutParams[paramIdx].answerSize.x + m_LayoutParams[paramIdx].spacing.x;
            }
            sumWidth -= m_LayoutParams[paramIdx].spacing.x;
            //spaceBox
            if (k < wordsInLine.Count - 1) {
                charGObj = Instantiate(m_AnswerCharPrefab);
                charGObj.transform.SetParent(lineGObj.transform, true);
                charGObj.transform.localScale = Vector3.one;
                charGObj.name = "Space_" + (-k);
                AnswerBox spaceBox = charGObj.GetComponent<AnswerBox>();
                spaceBox.WordIndex = beginWordIdx;
                spaceBox.CharIndex = -k;
                spaceBox.CharIndexOfAll = -k;
                var size = m_LayoutParams[paramIdx].answerSize;
                size.x = size.x * m_LayoutParams[paramIdx].spaceSize.x;
                // answerBox still refers to the last character box of the word just built.
                if (LevelInfo.PUNCTUATION_SET.Contains(allAnswerInfos[answerBox.WordIndex][answerBox.CharIndexOfAll].value)) {
                    size.x -= m_LayoutParams[paramIdx].spacing.x;
                }
                m_AnswerCharStyle.fontSize = m_AnswerCharStyle.fontSizes[paramIdx];
                spaceBox.Init(LevelInfo.SPACE_CHAR.ToString(), _levelInfo.mapSize, m_AnswerCharStyle, size);
                spaceBox.SetEmptyDisplay();
                sumWidth += size.x;
            }
            le.minWidth = sumWidth;
            le.minHeight = m_LayoutParams[paramIdx].answerSize.y;
            beginWordIdx++;
        }
    }
    /// <summary>
    /// Packs words into lines. The first word of a line always goes in, and each further word joins
    /// only if maxCountInLine is greater than the characters so far plus one separator plus its
    /// length. With a limit of 10 and words of 4, 4 and 3: 4, then 4 + 1 + 4 = 9 joins, then 9 + 1
    /// + 3 = 13 does not. A word that does not fit stays at the head of the queue and starts the
    /// next line. Lengths count every character of the original word.
    /// </summary>
    private void GenerateAnswerBoxes(int mapSize) {
        m_AnswerContainer.GetComponent<VerticalLayoutGroup>().spacing = m_LayoutParams[mapSize - 1].spacing.y;
        List<List<AnswerInfo>> lastWordAInfos = new List<List<AnswerInfo>>(allAnswerInfos);
        List<List<AnswerInfo>> wordsInLine = new List<List<AnswerInfo>>();
        int paramIdx = mapSize - 1;
        int maxCountInLine = m_LayoutParams[paramIdx].maxCountInLine;

        int lineCount = 0;
        bool eLine = false;
        int lastSum = 0;
        while (lastWordAInfos.Count > 0) {
            if (lastSum == 0) {
                wordsInLine.Add(lastWordAInfos[0]);
                lastSum += lastWordAInfos[0].Count;
                lastWordAInfos.RemoveAt(0);
                if (lastWordAInfos.Count <= 0) eLine = true;
            } else {
                if (maxCountInLine > lastSum + 1 + lastWordAInfos[0].Count) {
                    wordsInLine.Add(lastWordAInfos[0]);
                    lastSum += lastWordAInfos[0].Count + 1;
                    lastWordAInfos.RemoveAt(0);
                    if (lastWordAInfos.Count <= 0) eLine = true;
                } else {
                    eLine = true;
                }
            }
            if (eLine) {
                GenerateAnswerLine(wordsInLine, ref lineCount, paramIdx);
                wordsInLine.Clear();
                lastSum = 0;
                eLine = false;
            }
        }
    }

    /// <summary>
    /// Counts lines by the same packing rule as GenerateAnswerBoxes without building anything, so
    /// the two must change together. It reads allAnswerInfos, which CreateMap fills for the current
    /// level.
    /// </summary>
    public int CalcAnswerLineCount() {
        if (_levelInfo == null) {
            Debug.LogError("level no init.");
        }
        List<List<AnswerInfo>> lastWordAInfos = new List<List<AnswerInfo>>(allAnswerInfos);
        int paramIdx = _levelInfo.mapSize - 1;
        int maxCountInLine = m_LayoutParams[paramIdx].maxCountInLine;

        bool eLine = false;
        int lastSum = 0;
        int lineCount = 0;
        while (lastWordAInfos.Count > 0) {
            if (lastSum == 0) {
                lastSum += lastWordAInfos[0].Count;
                lastWordAInfos.RemoveAt(0);
                if (lastWordAInfos.Count <= 0) eLine = true;
            } else {
                if (maxCountInLine > lastSum + 1 + lastWordAInfos[0].Count) {
                    lastSum += lastWordAInfos[0].Count + 1;
                    lastWordAInfos.RemoveAt(0);
                    if (lastWordAInfos.Count <= 0) eLine = true;
                } else {
                    eLine = true;
                }
            }
            if (eLine) {
                lineCount++;
                lastSum = 0;
                eLine = false;
            }
        }
        return lineCount;
    }

    /// <summary>
    /// A reset keeps the existing boxes and only refreshes their state; otherwise the lines are
    /// generated with their layouts enabled.
    /// </summary>
    void CreateAnswerPool(int mapSize, bool inReset = false) {
        if (!inReset) {
            OpenAnswerLayoutConstraint();
            GenerateAnswerBoxes(mapSize);
        }
        SetAllAnswerBoxInfo(inReset);
        SetActiveAnswerBoxesState();
        // Started on GameApp.Instance, so StopAllCoroutines on this controller does not cancel the
        // closing of the layouts.
        GameApp.Instance.StartCoroutine(CloseAnswerLayoutConstraint());
    }

    void OpenAnswerLayoutConstraint() {
        m_AnswerContainer.GetComponent<VerticalLayoutGroup>().enabled = true;
        for (int i = 0; i < answerLines.Count; i++) {
            answerLines[i].GetComponent<HorizontalLayoutGroup>().enabled = true;
        }
    }

    IEnumerator CloseAnswerLayoutConstraint() {
        yield return null;
        m_AnswerContainer.GetComponent<VerticalLayoutGroup>().enabled = false;
        for (int i = 0; i < answerLines.Count; i++) {
            answerLines[i].GetComponent<HorizontalLayoutGroup>().enabled = false;
        }
    }

    /// <summary>
    /// DestroyImmediate removes the lines at once rather than at the end of the frame, before
    /// InitAnswer builds new ones.
    /// </summary>
    public void DestroyAnswerLine() {
        for (int i = 0; i < answerLines.Count; i++) {
            DestroyImmediate(answerLines[i]);
        }
    }

    /// <summary>
    /// charIdx is the CharIndex of a playable letter, not a position in the original word.
    /// </summary>
    public AnswerBox GetAnswerBox(int wordIdx, int charIdx) {
        return answerBoxes[wordIdx][charIdx];
    }

    public List<AnswerBox> GetAnswerBoxes(int wordIdx) {
        return answerBoxes[wordIdx];
    }

    public void PlayAnswerExitAnim() {}

    public void PlayAnswerEnterAnim() {}

    LevelInfo _levelInfo;
    public LevelInfo levelInfo {
        get { return _levelInfo; }
    }
    int _level;
    public int level {
        get { return _level; }
    }

    char[,] map;

    Transform[,] charButtonCells;
    CharButton[] allCharButtons;

    private bool _answerInited;
    public bool answerInited {
        get { return _answerInited; }
    }

    /// <summary>
    /// Anchored position of the first answer line, or zero before any line exists.
    /// </summary>
    public Vector2 FristAnswerAnchorPosition() {
        Vector2 position = Vector2.zero;
        if (answerLines.Count > 0) {
            position = answerLines[0].GetComponent<RectTransform>().anchoredPosition;
        }
        return position;
    }

    /// <summary>
    /// A word counts as unrevealed when its first playable letter is, so every word needs at least
    /// one playable letter.
    /// </summary>
    void GetUnrevealedAnswerIndices(ref List<int> indices) {
        indices.Clear();
        for (int i = 0; i < answerInfos.Count; i++) {
            if (!answerInfos[i][0].revealed) {
                indices.Add(i);
            }
        }
    }

    /// <summary>
    /// Reads letters from map, so it must run before CharFall changes the cells.
    /// </summary>
    string GetPressedString() {
        string str = string.Empty;
        for (int i = 0; i < pressedButtons.Count; i++) {
            str += map[pressedButtons[i].x, pressedButtons[i].y];
        }
        return str;
    }

    public string pressedString {
        get { return _pressedString; }
    }

    /// <summary>
    /// With recover false the stored string is kept, which lets callers announce a string they have
    /// already cleared.
    /// </summary>
    void DisplayPressedText(bool recover = true) {
        if (recover) {
            _pressedString = GetPressedString();
        }
        onPressedStrChanged.Invoke();
    }

    /// <summary>
    /// Buttons are positioned before they get letters and styles.
    /// </summary>
    public void InitCharacters() {
        LayoutCharButtons();
        SetCharButtonsInfo();
    }

    /// <summary>
    /// A full init destroys the old lines and box lists first; a reset keeps them. answerInited
    /// tells callers the boxes now exist.
    /// </summary>
    public void InitAnswer(bool inReset = false) {
        if (!inReset) {
            if (answerLines != null) {
                DestroyAnswerLine();
            }
            allAnswerBoxes.Clear();
            answerBoxes.Clear();
            answerLines.Clear();
        }
        CreateAnswerPool(_levelInfo.mapSize, inReset);
        _answerInited = true;
    }

    void ParseJsonMapInfo(JSONNode levelJsn) {
        _levelInfo = new LevelInfo(levelJsn, _level);
    }

    /// <summary>
    /// Rebuilds level state from _levelInfo and recordInfo, so LoadRecordInfo must have run. The
    /// board is filled row-major: on a 3 by 3 board, queue index 5 goes to map[1, 2]. Per word,
    /// characters listed in charIndicesInOrig become playable and the first recordInfo.hinted[i] of
    /// them start hinted; the rest are inactive. With playable positions 0, 2, 3 and a hint count
    /// of 2, positions 0 and 2 are hinted.
    /// </summary>
    void CreateMap() {
        isMoving = false;
        canSwipeChar = true;
        CharVector2.Set(currPressedButtonPos, -1, -1);
        CharVector2.Set(lastPressedButtonPos, -1, -1);
        pressedButtons.Clear();
        map = new char[_levelInfo.mapSize, _levelInfo.mapSize];
        for (int i = 0; i < _levelInfo.mapSize; i++) {
            for (int j = 0; j < _levelInfo.mapSize; j++) {
                map[i, j] = _levelInfo.queue[i * _levelInfo.mapSize + j];
            }
        }

        _answerInited = false;
        answerInfos.Clear();
        allAnswerInfos.Clear();
        string[] wordsOrig = _levelInfo.wordsOrig;
        for (int i = 0; i < wordsOrig.Length; i++) {
            answerInfos.Add(new List<AnswerInfo>());
            allAnswerInfos.Add(new List<AnswerInfo>());
            List<int> indices = new List<int>(_levelInfo.charIndicesInOrig[i]);
            int commCount = -1;
            for (int j = 0; j < wordsOrig[i].Length; j++) {
                AnswerInfo wordAnInfo = new AnswerInfo();
                wordAnInfo.value = _levelInfo.wordsOrig[i][j].ToString();
                if (indices.IndexOf(j) > -1) {
                    answerInfos[i].Add(wordAnInfo);
                    commCount++;
                    if (commCount < recordInfo.hinted[i]) {
                        wordAnInfo.hinted = true;
                    }
                } else {
                    wordAnInfo.inactive = true;
                }
                allAnswerInfos[i].Add(wordAnInfo);
            }
        }
    }

    /// <summary>
    /// Inits the level.
    /// </summary>
    /// <param name="mode">Mode.</param>
    /// <param name="mapInfo">Map info.</param>
    /// <param name="level">Level.</param>
    public void InitLevel(GameMode mode, JSONNode mapInfo, int level, bool isNewLevel) {
        // Only loads data. Parsing, sprites, record and map run in that order because each reads
        // the level or record set up before it. The board and answers appear only after Reset.
        this.gameMode = mode;
        this.isNewLevel = isNewLevel;
        _level = level;
        ParseJsonMapInfo(mapInfo);
        InitSprites(_levelInfo.mapSize);
        TryPressCount = 0;
        _pressedString = string.Empty;
        DisplayPressedText(false);
        LoadRecordInfo();
        CreateMap();
        m_solutionIndex = 0;
        inSolution = false;
    }

    /// <summary>
    /// Uninit level
    /// </summary>
    public void UninitLevel () {
        // Stops animations and guided play and disables every button; clearing _levelInfo makes a
        // later Reset do nothing until InitLevel runs again.
        StopAllCoroutines();
        StopSimulatePlay();
        if (allCharButtons != null) {
            for (int i = 0; i < allCharButtons.Length; i++) {
                allCharButtons[i].CharacterButtonDisable();
            }
        }
        _levelInfo = null;
    }

    /// <summary>
    /// Replays the level.
    /// </summary>
    /// <param name="callback">Callback</param>
    /// <param name="inSolution">If set to <c>true</c> in solution.</param>
    /// <param name="inReset">If set to <c>true</c> in reset.</param>
    public void Reset(System.Action callback = null, bool inSolution = false, bool inReset = false) {
        // Order matters: CreateMap builds answerInfos, which InitAnswer reads, and buttons are
        // laid out before the entrance animation, whose callback runs when it ends.
        if (_levelInfo != null) {
            StopAllCoroutines();
            StopSimulatePlay();
            this.inSolution = inSolution;
            _pressedString = string.Empty;
            DisplayPressedText(false);
            CreateMap();
            InitAnswer(inReset);
            InitCharacters();
            PlayCharEnterAnim(callback);
        }
    }

    /// <summary>
    /// A level with no words is not solved, unlike IsAllAnswerRight.
    /// </summary>
    public bool IsSolved() {
        int revealedCount = 0;
        for (int i = 0; i < answerInfos.Count; i++) {
            if (answerInfos[i][0].revealed) {
                revealedCount++;
            }
        }
        return answerInfos.Count > 0 && !(revealedCount < answerInfos.Count);
    }

    private void AudioOnCBClicks(int index) {
        if (CharPressedSoundAction != null) {
            CharPressedSoundAction(index);
        }
    }

    private void AudioOnRightAnswer(int index, bool ifLast = false) {
        if (WordRightSoundAction != null) {
            WordRightSoundAction(index, ifLast);
        }
    }

    #region Hint
    /// <summary>
    /// Chooses the unrevealed word whose first unhinted letter comes earliest, which spreads hints
    /// across words; ties go to the earlier word. If word 0 has 2 hinted letters and word 1 has 1,
    /// word 1 wins with position 1 against 2. Returns -1 when nothing is left.
    /// </summary>
    private int GetNextHintWordIndex() {
        int idx = -1;
        int cnt = int.MaxValue;
        for (int i = 0; i < answerInfos.Count; i++) {
            if (answerInfos[i][0].revealed) {
                continue;
            }
            for (int j = 0; j < answerInfos[i].Count; j++) {
                if (!answerInfos[i][j].hinted && j < cnt) {
                    cnt = j;
                    idx = i;
                }
            }
        }
        return idx;
    }

    /// <summary>
    /// True while any letter is neither revealed nor hinted.
    /// </summary>
    public bool CanUseHint() {
        bool ret = false;
        for (int i = 0; i < answerInfos.Count; i++) {
            for (int j = 0; j < answerInfos[i].Count; j++) {
                if (!answerInfos[i][j].revealed && !answerInfos[i][j].hinted) {
                    ret = true;
                    break;
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// The solution is offered only once hints have nothing left to show.
    /// </summary>
    public bool CanUseSolution() {
        return !CanUseHint();
    }

    /// <summary>
    /// A hint counts as spent unless the level is solved or the saved record already has that word
    /// revealed.
    /// </summary>
    private bool IsHintConsumed(int hintWordIndex) {
        return !IsSolved() && !recordInfo.revealed[hintWordIndex];
    }

    /// <summary>
    /// Hints the first unhinted letter of the chosen word and saves while the level has never been
    /// solved. CanUseHint guarantees an unrevealed word with an unhinted letter, so the index is
    /// not -1. Returns false when no hint was possible, and also when IsHintConsumed does not count
    /// the hint as spent.
    /// </summary>
    public bool UseHint(bool saveHintInfo = true) {
        if (!CanUseHint()) return false;

        int nextHintWordIndex = GetNextHintWordIndex();
        for (int j = 0; j < answerInfos[nextHintWordIndex].Count; j++) {
            if (!answerInfos[nextHintWordIndex][j].hinted) {
                answerInfos[nextHintWordIndex][j].hinted = true;
                HintAnswerBox(answerBoxes[nextHintWordIndex][j]);
                break;
            }
        }

        if (!recordInfo.isSolved && saveHintInfo) {
            SaveRecordInfo();
        }

        if (!IsHintConsumed(nextHintWordIndex)) { return false; }

        return true;
    }
    #endregion

    #region RecordInfo
    /// <summary>
    /// Loaded per level by LoadRecordInfo; hinted holds a count per word and revealed a flag per
    /// word.
    /// </summary>
    private RecordInfo recordInfo;

    /// <summary>
    /// Normal levels save on a win only when isNewLevel is set; daily and fetched levels save
    /// whenever IsSolved is true.
    /// </summary>
    private void OnWinSaveRecordInfo() {
        bool tryToSave = false;

        if (gameMode == GameMode.Normal && isNewLevel) {
            tryToSave = true;
        } else if (gameMode == GameMode.Daily && IsSolved()) {
            tryToSave = true;
        } else if (gameMode == GameMode.Fetched && IsSolved()) {
            tryToSave = true;
        }

        if (tryToSave) {
            SaveRecordInfo();
        }
    }

    /// <summary>
    /// Stores the record in a group per mode: the level number keys normal and daily records, the
    /// fetched puzzle id keys fetched ones. Any other mode saves nothing.
    /// </summary>
    void SaveRecordInfo() {
        if (gameMode == GameMode.Normal) {
            AY_Data.SetString("hintrecorder", _level.ToString(), FormatRecordInfo(), true);
        } else if (gameMode == GameMode.Daily) {
            AY_Data.SetString("dailyrecorder", _level.ToString(), FormatRecordInfo(), true);
        } else if (gameMode == GameMode.Fetched) {
            AY_Data.SetString("create_puzzle_recorder", GameApp.player.fetchedPuzzleID, FormatRecordInfo(), true);
        }
    }

    /// <summary>
    /// Merges the live state into the record, then serialises it. Values only grow: isSolved stays
    /// true once set, each hint count takes the larger of stored and live, and a revealed word
    /// stays revealed. For n words the string is q, n hint counts, n revealed flags, solutioned and
    /// solved, joined with _; two words give e.g. q_1_0_0_1_0_0.
    /// </summary>
    private string FormatRecordInfo() {
        if (!recordInfo.isSolved) {
            recordInfo.isSolved = IsSolved();
        }

        int[] hintedCnts = new int[_levelInfo.words.Length];
        for (int i = 0; i < answerInfos.Count; i++) {
            for (int j = 0; j < answerInfos[i].Count; j++) {
                if (answerInfos[i][j].hinted) {
                    hintedCnts[i]++;
                }
            }
            if (recordInfo.hinted[i] < hintedCnts[i]) {
                recordInfo.hinted[i] = hintedCnts[i];
            }
            if (!recordInfo.revealed[i] && answerInfos[i][0].revealed) {
                recordInfo.revealed[i] = true;
            }
        }

        string str = "q";
        for (int i = 0; i < recordInfo.hinted.Length; i++) {
            str += "_" + recordInfo.hinted[i];
        }
        for (int i = 0; i < recordInfo.revealed.Length; i++) {
            str += "_" + (recordInfo.revealed[i] ? "1" : "0");
        }
        str += "_" + (recordInfo.isSolutioned ? 1 : 0);
        str += "_" + (recordInfo.isSolved ? 1 : 0);
        return str;
    }

    /// <summary>
    /// A missing record reads as "n", and any string not starting with q is replaced by an all-zero
    /// one. A valid record splits into 2n + 3 parts. If the count differs or a hint count exceeds
    /// its word's length, only the two flags are trusted: revealed becomes all true when solved,
    /// and the stored hint counts are summed and spread again by RebuildHintedInfo.
    /// </summary>
    void LoadRecordInfo() {
        recordInfo = new RecordInfo();
        string str = null;
        if (gameMode == GameMode.Normal) {
            str = AY_Data.GetString("hintrecorder", _level.ToString(), "n");
        } else if (gameMode == GameMode.Daily) {
            str = AY_Data.GetString("dailyrecorder", _level.ToString(), "n");
        } else if (gameMode == GameMode.Fetched) {
            str = AY_Data.GetString("create_puzzle_recorder", GameApp.player.fetchedPuzzleID, "n");
        }

        if (str == "n" || str[0] != 'q') {
            str = CreateNewRecordInfo();
        }
        recordInfo.valueString = str;
        var parts = str.Split('_');
        bool parseSuccess = false;

        if ((parts.Length - 3) / 2 != _levelInfo.words.Length) {
            parseSuccess = false;
        } else {
            parseSuccess = ParseHintedInfo(parts);
            if (parseSuccess) {
                recordInfo.isSolved = parts[parts.Length - 1] == "1";
                recordInfo.isSolutioned = parts[parts.Length - 2] == "1";
                ParseRevealedInfo(parts);
            }
        }

        if (!parseSuccess) {
            recordInfo.isSolved = parts[parts.Length - 1] == "1";
            recordInfo.isSolutioned = parts[parts.Length - 2] == "1";
            recordInfo.revealed = new bool[_levelInfo.words.Length];
            if (recordInfo.isSolved) {
                for (int i = 0; i < recordInfo.revealed.Length; i++) {
                    recordInfo.revealed[i] = true;
                }
            }
            int hintedCount = 0;
            // Takes the leading entries after q as hint counts, using the word count the record
            // itself implies.
            int count = (parts.Length - 3) / 2;
            for (int i = 0; i < count; i++) {
                hintedCount += int.Parse(parts[i + 1]);
            }
            RebuildHintedInfo(hintedCount);
        }
    }

    /// <summary>
    /// Spreads hintedCount round-robin, one letter per word per pass, skipping full words. With
    /// word lengths 2 and 5 and 5 hints: 1,1 then 2,2, then word 0 is full so word 1 reaches 3. The
    /// cap at the total length lets the loop end.
    /// </summary>
    void RebuildHintedInfo(int hintedCount) {
        recordInfo.hinted = new int[_levelInfo.words.Length];
        int totalCount = 0;
        foreach (string w in _levelInfo.words) totalCount += w.Length;
        hintedCount = Mathf.Min(hintedCount, totalCount);
        while (hintedCount > 0) {
            for (int i = 0; i < _levelInfo.words.Length; i++) {
                if (hintedCount > 0 && recordInfo.hinted[i] < _levelInfo.words[i].Length) {
                    recordInfo.hinted[i]++;
                    hintedCount--;
                }
            }
        }
        // The answers are still the last level's until CreateMap.
        answerInfos.Clear();
        SaveRecordInfo();
    }

    /// <summary>
    /// All zeros in 2n + 3 parts, e.g. q_0_0_0_0_0_0 for two words.
    /// </summary>
    string CreateNewRecordInfo() {
        string str = "q";
        for (int i = 0; i < _levelInfo.words.Length; i++) {
            str += "_0_0";
        }
        str += "_0_0";
        return str;
    }

    /// <summary>
    /// Reads the n hint counts after q and fails when one exceeds its word's length. Non-numeric
    /// entries make int.Parse throw. A mode other than the three listed keeps every count at 0 and
    /// still succeeds.
    /// </summary>
    bool ParseHintedInfo(string[] splittedInfo) {
        recordInfo.hinted = new int[_levelInfo.words.Length];
        int hintNum = 0;
        for (int i = 0; i < recordInfo.hinted.Length; i++) {
            if (gameMode == GameMode.Normal) {
                hintNum = int.Parse(splittedInfo[i + 1]);
                if (hintNum > _levelInfo.words[i].Length) {
                    return false;
                }
                recordInfo.hinted[i] = hintNum;
            } else if (gameMode == GameMode.Daily) {
                hintNum = int.Parse(splittedInfo[i + 1]);
                if (hintNum > _levelInfo.words[i].Length) {
                    return false;
                }
                recordInfo.hinted[i] = hintNum;
            } else if (gameMode == GameMode.Fetched) {
                hintNum = int.Parse(splittedInfo[i + 1]);
                if (hintNum > _levelInfo.words[i].Length) {
                    return false;
                }
                recordInfo.hinted[i] = hintNum;
            }
        }
        return true;
    }

    /// <summary>
    /// Revealed flags start right after the hint counts, at part n + 1.
    /// </summary>
    void ParseRevealedInfo(string[] splittedInfo) {
        recordInfo.revealed = new bool[_levelInfo.words.Length];
        for (int i = 0; i < recordInfo.revealed.Length; i++) {
            recordInfo.revealed[i] = splittedInfo[i + 1 + _levelInfo.words.Length] == "1";
        }
    }
    #endregion

#region Lock Interface

    CanvasGroup _canvasGroup;

    /// <summary>
    /// Found or added on first use and synced with interactable at that moment; later changes go
    /// through the interactable setter.
    /// </summary>
    public CanvasGroup canvasGroup {
        get {
            if (_canvasGroup == null) {
                _canvasGroup = gameObject.GetComponent<CanvasGroup>();
                if (_canvasGroup == null)
                    _canvasGroup = gameObject.AddComponent<CanvasGroup>();

                _canvasGroup.interactable = interactable;
                _canvasGroup.blocksRaycasts = interactable;
            }

            return _canvasGroup;
        }
    }

    /// <summary>
    /// When set, a right word made during guided play must also use the cells of the shown
    /// solution.
    /// </summary>
    [SerializeField]
    private bool checkSolution = false;

    private bool _interactable = true;

    /// <summary>
    /// Result of the last check of parent CanvasGroups; starts true.
    /// </summary>
    private bool m_GroupsAllowInteraction = true;

    private readonly List<CanvasGroup> m_CanvasGroupCache = new List<CanvasGroup>();

    /// <summary>
    /// Locking sets both flags, so the CanvasGroup stops clicks and hover events for the whole
    /// board.
    /// </summary>
    public virtual bool interactable {
        get { return _interactable; }
        set {
            _interactable = value;
            canvasGroup.interactable = value;
            canvasGroup.blocksRaycasts = value;
        }
    }

    /// <summary>
    /// Unity sends this message when a CanvasGroup on this object or above changes. The walk climbs
    /// the hierarchy until it meets a non-interactable group or one that ignores parent groups.
    /// </summary>
    void OnCanvasGroupChanged() {
        // Figure out if parent groups allow interaction
        // If no interaction is alowed... no need to evaluate this and parents
        bool groupAllowInteraction = true;
        Transform t = transform;
        while (t != null) {
            t.GetComponents(m_CanvasGroupCache);
            bool shouldBreak = false;
            for (int i = 0; i < m_CanvasGroupCache.Count; i++) {
                if (!m_CanvasGroupCache[i].interactable) {
                    groupAllowInteraction = false;
                    shouldBreak = true;
                }
                if (m_CanvasGroupCache[i].ignoreParentGroups) {
                    shouldBreak = true;
                }
            }
            if (shouldBreak)
                break;

            t = t.parent;
        }
        if (groupAllowInteraction != m_GroupsAllowInteraction) {
            m_GroupsAllowInteraction = groupAllowInteraction;
        }
    }

    /// <summary>
    /// Both this controller's own lock and the parent groups must allow input.
    /// </summary>
    public virtual bool IsInteractable() {
        return m_GroupsAllowInteraction && interactable;
    }

    #endregion

    #region Simulate Play

    /// <summary>
    /// True during UseSolution's guided replay, where only the shown path's cells keep their
    /// triggers.
    /// </summary>
    private bool m_inSolution = false;
    public bool inSolution {
        get { return m_inSolution; }
        set { m_inSolution = value; }
    }

    RectTransform guideHand;
    /// <summary>
    /// Solution paths from LevelFactory, one list of cells per entry. StartSimulatePlay indexes it
    /// by word index; ResumeSimulatePlay rebuilds it for the remaining words only.
    /// </summary>
    List<List<CharVector2>> tutorialSln;

    /// <summary>
    /// Running guide animation; null means none is running.
    /// </summary>
    private Coroutine simulateCoroutine;
    /// <summary>
    /// True between StartSimulatePlay and StopSimulatePlay, even while the animation is paused.
    /// </summary>
    private bool simulatePlaying = false;

    private List<CharVector2> userPressedList = new List<CharVector2>();

    /// <summary>
    /// Restarts the level, computes a solution for all words and plays each path through the same
    /// click, enter and finish calls a drag uses, with fixed pauses between them.
    /// </summary>
    public IEnumerator TestSolution() {
        Reset(null, false, false);
        yield return null;
        yield return new WaitForSeconds(1);
        var solution = new List<List<CharVector2>>();
        LevelFactory.GetSimpleLevelSolutionEntrance(ref solution, levelInfo.words, map, levelInfo.mapSize);
        yield return new WaitForSeconds(0.2f);
        for (int i = 0; i < solution.Count; i++) {
            Debug.Log(solution[i].Count);
            for (int j = 0; j < solution[i].Count; j++) {
                if (j == 0) {
                    OnCharBtnClick(solution[i][j].ToPos());
                } else {
                    OnCharBtnPointerEnter(solution[i][j].ToPos());
                }
                yield return new WaitForSeconds(0.3f);
            }
            OnFinishSelect(true);
            yield return new WaitForSeconds(1.5f);
        }
    }

    /// <summary>
    /// True when the list holds cell (x, y); null and empty lists give false.
    /// </summary>
    private bool IsCharBtnInParamList(int x, int y, List<CharVector2> paramList) {
        if (paramList == null || paramList.Count == 0) {
            return false;
        }
        for (int i = 0; i < paramList.Count; i++) {
            if (paramList[i].x == x && paramList[i].y == y) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Index into tutorialSln of the path that SolutionEqual and SetSolutionCharBtns use next.
    /// </summary>
    int m_solutionIndex;

    /// <summary>
    /// Restarts the level with the guide as the entrance callback, and records solution use once.
    /// </summary>
    public void UseSolution() {
        Reset(SolutionSimulate, true);
        inSolution = true;
        if (!recordInfo.isSolutioned) {
            recordInfo.isSolutioned = true;
            SaveRecordInfo();
        }
    }

    void SolutionSimulate() {
        StartSimulatePlay(true);
    }

    public bool IsSolutioned() {
        return recordInfo.isSolutioned;
    }

    /// <summary>
    /// Plays one pass of the guide hand over charList. In solution mode only the path's cells keep
    /// their triggers. The hand appears on the first cell at double scale and fully transparent,
    /// then shrinks and fades in over 0.5 s. It moves to each next cell and presses it every 0.5 s,
    /// then releases all cells, grows and fades out. When looping, the next pass is stored in
    /// simulateCoroutine so PauseSimulatePlay can still stop it; otherwise the guide pauses and
    /// marks the current solution cells.
    /// </summary>
    IEnumerator PlayGestureAnim(List<CharVector2> charList, bool loop = true) {
        if (inSolution) {
            for (int i = 0; i < levelInfo.mapSize; i++) {
                for (int j = 0; j < levelInfo.mapSize; j++) {
                    bool ifInParam = false;
                    for (int k = 0; k < charList.Count; k++) {
                        if (i == charList[k].x && j == charList[k].y) {
                            ifInParam = true;
                            break;
                        }
                    }
                    CharButton charBtn = FindCharBtn(i + "" + j);
                    if (!ifInParam) {
                        charBtn.SetTriggerDisable();
                    } else {
                        charBtn.SetTriggerEnable();
                    }
                }
            }
        }
        CharButton currCharBtn = FindCharBtn(charList[0].x, charList[0].y);
        guideHand.gameObject.SetActive(true);
        guideHand.transform.localPosition = currCharBtn.transform.localPosition;
        guideHand.transform.localScale = new Vector3(2, 2, 1) * m_GuideHandSize[_levelInfo.mapSize - 1];
        guideHand.GetComponent<CanvasGroup>().alpha = 0;
        Vector3 scale = new Vector3(1f, 1f, 1f) * m_GuideHandSize[_levelInfo.mapSize - 1];
        AY_Tween.ScaleTo(guideHand.gameObject, AY_Tween.Hash("x", scale.x, "y", scale.y, "time", 0.5f, "easetype", AY_Tween.EaseType.easeInCubic));
        AY_Tween.UGUIFadeTo(guideHand.gameObject, AY_Tween.Hash("alpha", 1, "time", 0.5f, "easetype", AY_Tween.EaseType.easeInCubic));
        yield return new WaitForSeconds(0.5f);
        currCharBtn.OnEffectivePress(true);
        for (int i = 1; i < charList.Count; i++) {
            currCharBtn = FindCharBtn(charList[i].x, charList[i].y);
            Vector3 newPos = currCharBtn.transform.localPosition;
            AY_Tween.MoveTo(guideHand.gameObject.gameObject, AY_Tween.Hash("position", newPos, "time", 0.5f, "islocal", true, "easetype", AY_Tween.EaseType.easeInCubic));
            yield return new WaitForSeconds(0.5f);
            currCharBtn.OnEffectivePress(true);
        }
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < charList.Count; i++) {
            currCharBtn = FindCharBtn(charList[i].x, charList[i].y);
            currCharBtn.OnCancelPress(false, false);
        }
        scale = new Vector3(2f, 2f, 1f) * m_GuideHandSize[_levelInfo.mapSize - 1];
        AY_Tween.ScaleTo(guideHand.gameObject, AY_Tween.Hash("x", scale.x, "y", scale.y, "time", 0.3f, "easetype", AY_Tween.EaseType.easeInCubic));
        AY_Tween.UGUIFadeTo(guideHand.gameObject, AY_Tween.Hash("alpha", 0, "time", 0.3f));
        yield return new WaitForSeconds(0.5f);
        guideHand.gameObject.SetActive(false);
        if (simulatePlaying && loop) {
            yield return new WaitForSeconds(1f);
            simulateCoroutine = StartCoroutine(PlayGestureAnim(charList, true));
        } else {
            PauseSimulatePlay();
            SetSolutionCharBtns();
        }
    }

    /// <summary>
    /// Colours the cells of the path at m_solutionIndex.
    /// </summary>
    private void SetSolutionCharBtns() {
        var charList = tutorialSln[m_solutionIndex];
        for (int i = 0; i < charList.Count; i++) {
            var charBtn = FindCharBtn(charList[i].x, charList[i].y);
            charBtn.SetSoltionColor();
        }
    }

    /// <summary>
    /// Acts only while an animation runs. It cancels all presses, disables and destroys the tween
    /// components left on the hand so they stop at once, and hides the hand. simulatePlaying stays
    /// set, so ResumeSimulatePlay can restart.
    /// </summary>
    void PauseSimulatePlay() {
        if (simulateCoroutine != null) {
            StopCoroutine(simulateCoroutine);
            for (int i = 0; i < allCharButtons.Length; i++) {
                allCharButtons[i].OnCancelPress(true, false);
            }
            var tweens = guideHand.GetComponents<AY_Tween>();
            var list = new List<AY_Tween>(tweens);
            while (list.Count > 0) {
                list[0].enabled = false;
                Destroy(list[0]);
                list.RemoveAt(0);
            }
            guideHand.gameObject.SetActive(false);
            simulateCoroutine = null;
        }
    }

    /// <summary>
    /// Restarts the guide after a wrong word, or after a right one that left the board playable,
    /// while guided play is on and the level is unsolved. It then shows the first path found for
    /// the remaining words.
    /// </summary>
    void ResumeSimulatePlay() {
        if (simulateCoroutine == null && simulatePlaying &&
            !IsSolved()) {
            List<int> indices = new List<int>();
            GetUnrevealedAnswerIndices(ref indices);
            // found again on the board as it is now: the word solved may not be the one the guide showed
            m_solutionIndex = 0;
            if (LevelFactory.GetSimpleLevelSolutionEntrance(ref tutorialSln, indices.ConvertAll(i => levelInfo.words[i]).ToArray(), map, levelInfo.mapSize)) {
                simulateCoroutine = StartCoroutine(PlayGestureAnim(tutorialSln[0], true));
            }
        }
    }

    /// <summary>
    /// Creates the guide hand under the animation layer, computes a path for every word on the
    /// current map and shows the path of the first unrevealed word. The lookup relies on
    /// tutorialSln holding one entry per word in word order.
    /// </summary>
    public void StartSimulatePlay(bool loop = true) {
        m_solutionIndex = 0;
        tutorialSln = new List<List<CharVector2>>();
        LevelFactory.GetSimpleLevelSolutionEntrance(ref tutorialSln, levelInfo.words, map, levelInfo.mapSize);
        GameObject go = Instantiate(m_GuideHandPrefab);
        go.name = "GuideHand";
        guideHand = go.GetComponent<RectTransform>();
        guideHand.SetParent(m_AnimLayer.transform);
        guideHand.localScale = Vector3.one * m_GuideHandSize[_levelInfo.mapSize - 1];
        CanvasGroup cg = go.AddComponent<CanvasGroup>();
        cg.alpha = 0;
        simulatePlaying = true;
        if (!IsSolved()) {
            List<int> indices = new List<int>();
            GetUnrevealedAnswerIndices(ref indices);
            int idx = indices[0];
            simulateCoroutine = StartCoroutine(PlayGestureAnim(tutorialSln[idx], loop));
        }
    }

    /// <summary>
    /// Ends guided play fully: pauses it, leaves solution mode and destroys the hand.
    /// </summary>
    public void StopSimulatePlay() {
        PauseSimulatePlay();
        m_inSolution = false;
        if (guideHand != null) {
            DestroyObject(guideHand.gameObject);
        }
        simulatePlaying = false;
    }

    #endregion

    #region Points calculation
    /// <summary>
    /// Keeps only hex neighbours in a layout where odd columns sit half a cell higher. From an even
    /// column, cells at row + 1 in the side columns are refused; from an odd column, cells at row −
    /// 1. From (2, 2) the side neighbours are (1, 1), (2, 1), (1, 3) and (2, 3).
    /// </summary>
    private bool FilterTwoDirections(int row, int col) {
        if ((currPressedButtonPos.y + 1) % 2 == 0) {
            return !IsLeftDownOrRightDown(row, col);
        } else {
            return !IsLeftUpOrRightUp(row, col);
        }
    }

    private bool IsLeftUpOrRightUp(int row, int col) {
        return (row - currPressedButtonPos.x == 1) && Mathf.Abs(col - currPressedButtonPos.y) == 1;
    }

    private bool IsLeftDownOrRightDown(int row, int col) {
        return (row - currPressedButtonPos.x == -1) && Mathf.Abs(col - currPressedButtonPos.y) == 1;
    }
    #endregion

    #region Char layout
    /// <summary>
    /// Columns step by 0.75 of a cell, so n columns span (0.75n + 0.25) cells plus n − 1 gaps.
    /// Height gains half a cell and half a gap for the raised odd columns. A 3 by 3 board with 272
    /// cells and 10 gaps gives 700 by 977.
    /// </summary>
    private Vector2 GetCharBoxSize(int mapSize, Vector2 charSize, Vector2 charSpace) {
        Vector2 boxSize = Vector2.zero;
        boxSize.x = (0.75f * mapSize + 0.25f) * charSize.x + (mapSize - 1) * charSpace.x;
        boxSize.y = (mapSize + 0.5f) * charSize.y + (mapSize - 0.5f) * charSpace.y;
        return boxSize;
    }

    /// <summary>
    /// Centres the grid on the container's middle. Column c sits (0.5 + 0.75c) cells plus c gaps
    /// from the left edge, and odd columns are raised half a cell and half a gap. In the 3 by 3
    /// example, row 0 column 0 lands at (-214, -352.5) and row 0 column 1 at (0, -211.5).
    /// </summary>
    void SetCBPosition(GameObject charButton, int row, int col) {
        Vector3 position = Vector3.zero;
        int mapSize = _levelInfo.mapSize;
        LayoutParam lp = m_LayoutParams[mapSize - 1];
        Vector2 charSize = lp.charSize;
        Vector2 charSpace = lp.charSpace;

        Vector2 containerSize = m_CharContainer.GetComponent<RectTransform>().sizeDelta;
        Vector2 pivot = Vector2.zero;
        Vector2 charBoxSize = GetCharBoxSize(mapSize, charSize, charSpace);
        if (col % 2 == 0) {
            position = new Vector3(
                (0.5f + 0.75f * col) * charSize.x - charBoxSize.x * 0.5f + charSpace.x * col,
                (0.5f + row) * charSize.y - charBoxSize.y * 0.5f + charSpace.y * row);
        } else {
            position = new Vector3(
                (0.5f + 0.75f * col) * charSize.x - charBoxSize.x * 0.5f + charSpace.x * col,
                (1 + row) * charSize.y - charBoxSize.y * 0.5f + charSpace.y * (row + 0.5f));
        }

        charButton.transform.localPosition = position;
        charButton.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        charButton.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
    }
    #endregion

    #region Data Defination

    /// <summary>
    /// Sizes and sprites for one board size. The constructor sets only name, maxCountInLine,
    /// charSize, answerSize and spacing; the other fields keep these defaults.
    /// </summary>
    [System.Serializable]
    public class LayoutParam {
        public string name;
        public Sprite charNormal;
        public Sprite charSelected;
        public Sprite answerBg;
        public Sprite answerHinted;
        public Sprite answerRevealed;
        public Vector2 charSize = new Vector2(420, 420);
        /// <summary>
        /// Limit in characters, compared strictly by GenerateAnswerBoxes and CalcAnswerLineCount.
        /// </summary>
        public int maxCountInLine = 6;
        public Vector2 charSpace = new Vector2(10, 10);
        public Vector2 answerSize = new Vector2(140, 140);
        public Vector2 spacing = new Vector2(10, 10);
        /// <summary>
        /// Multiplier of answerSize.x for space boxes and NULL_CHAR boxes.
        /// </summary>
        public Vector2 spaceSize = new Vector2(1, 1);
        /// <summary>
        /// Multiplier of answerSize.x for punctuation boxes.
        /// </summary>
        public Vector2 punctuationSize = new Vector2(1f / 2f, 1);

        public LayoutParam(string name = "0-0", int maxCountInLine = 10, Vector2 charSize = default(Vector2),
            Vector2 answerSize = default(Vector2), Vector2 spacing = default(Vector2)) {
            this.name = name;
            this.maxCountInLine = maxCountInLine;
            this.charSize = charSize;
            this.answerSize = answerSize;
            this.spacing = spacing;
        }
    }

    /// <summary>
    /// InitSprites fills the sprites from the layout entry; fontSize is set from fontSizes[mapSize
    /// - 1] before each button is initialised.
    /// </summary>
    [System.Serializable]
    public class CharStyle {
        [System.NonSerialized]
        public Sprite background;
        [System.NonSerialized]
        public Sprite pressedBackground;
        public Color textColor = Color.black;
        public Color pressedTextColor = Color.white;
        public int[] fontSizes = new int[7] { 60, 255, 170, 135, 115, 75, 60 };
        [System.NonSerialized]
        public int fontSize = 10;
    }

    /// <summary>
    /// Init overwrites fontSizes when m_RestrictAnswerFsize is set.
    /// </summary>
    [System.Serializable]
    public class AnswerCharStyle {
        [System.NonSerialized]
        public Sprite background;
        [System.NonSerialized]
        public Sprite hintedBackground;
        [System.NonSerialized]
        public Sprite revealedBackground;
        public Color textColor = Color.black;
        public Color hintedTextColor = new Color(255f / 255f, 189f / 255f, 104f / 255f);
        public Color revealedTextColor = Color.white;
        public Color inactiveTextColor = Color.white;
        public int[] fontSizes = new int[7] { 10, 80, 67, 60, 55, 42, 38 };
        [HideInInspector]
        public int fontSize = 10;
    }

    /// <summary>
    /// Durations in seconds. charRevealTime is both the flight time and the delay before the answer
    /// box opens, charRevealInterval staggers the letters, and charInitTimeAll bounds the entrance
    /// stagger.
    /// </summary>
    [System.Serializable]
    public class TweenParam {
        public float charInitTimeAll = 0.6f;
        public float charInitTime = 0.15f;
        public AnimationCurve charInitCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float charRevealTime = 0.3f;
        public float charRevealInterval = 0.06f;
        public AnimationCurve charRevealPosCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public AnimationCurve charRevealScaCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float charFallTime = 0.4f;
        public AnimationCurve charFallCurve = AnimationCurve.Linear(0, 0, 1, 1);
        public float charReleaseTime = 0.4f;
        public AnimationCurve charReleaseCurve = AnimationCurve.Linear(0, 0, 1, 1);
    }

    /// <summary>
    /// inactive marks characters shown in the answer but not listed in charIndicesInOrig.
    /// </summary>
    private class AnswerInfo {
        public string value;
        public bool hinted;
        public bool revealed;
        public bool inactive;
    }

    /// <summary>
    /// Mirrors the saved string; valueString keeps the text as it was loaded.
    /// </summary>
    private class RecordInfo {
        public string valueString;
        public int[] hinted;
        public bool[] revealed;
        public bool isSolutioned;
        public bool isSolved;
    }

    /// <summary>
    /// toAnswerBoxAutoScale picks the box-to-button size ratio over toAnswerBoxCharScale;
    /// reavealAnswerUseAnim is passed on to AnswerBox.ToOpen.
    /// </summary>
    [System.Serializable]
    public class AnimParam {
        public bool toAnswerBoxAutoScale = false;
        public bool reavealAnswerUseAnim = true;
        public Vector3 toAnswerBoxCharScale = Vector3.zero;
    }

    public class WordRevealedEvent : UnityEvent<int> { }

    public class LetterRevealedEvent : UnityEvent<int, int> { }

    #endregion
}
