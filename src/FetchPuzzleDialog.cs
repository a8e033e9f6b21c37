/*
 * Checks the typed code locally, fetches the puzzle, and on success stores it on the player and
 * opens PlayGroundScreen in Fetched mode. While the fetch runs, the dialog is disabled and the
 * loading HUD is up. The callback undoes both before it checks the result, so a failed fetch
 * leaves the dialog open and showing an error.
 */
using RalbeVex.Public;

using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// Fetches a friend's puzzle by the code the player types and plays it.
/// </summary>
public class FetchPuzzleDialog : AY_DialogView {
    /// <summary>
    /// The puzzle code input.
    /// </summary>
    public InputField CodeInputField;

    /// <summary>
    /// Shows why the fetch failed.
    /// </summary>
    public Text m_ErrorText;

    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    public override void OnLoad(object args) {
        base.OnLoad(args);
        m_ErrorText.text = string.Empty;
    }

    protected override void InitButton() {
        BtnActions.Add("btn_ExcuteFetch", BtnExcuteFetch);
        base.InitButton();
    }

    void BtnExcuteFetch() {
        // Trimming and upper-casing make " abc " and "ABC" the same code. This normalized string,
        // not the decoded id, is what gets fetched and stored.
        string code = CodeInputField.text.Trim().ToUpper();
        int puzzleId = GameUtils.Base32To10(code);
        // A code that decodes to 0 or less is rejected without any request.
        if (puzzleId <= 0) {
            m_ErrorText.text = AY_Localization.GetText("FetchPuzzleFailed");
            return;
        }
        m_ErrorText.text = string.Empty;

        SetDisable();
        AY_ViewManager.SetLoadingHud(true, 0F);

        AY_Puzzle.FetchPuzzle(code, (int ret, string puzzle) => {
            SetEnable();
            AY_ViewManager.main.SetEnable();
            AY_ViewManager.SetLoadingHud(false);
            LevelInfo level = new LevelInfo();
            // A nonzero ret and puzzle text that LevelInfo cannot parse both count as failure.
            if (ret != 0 || !level.FromJson(puzzle)) {
                m_ErrorText.text = AY_Localization.GetText("FetchPuzzleFailed");
                return;
            }
            GameApp.player.fetchedPuzzleID = code;
            GameApp.player.fetchedPuzzle = level;
            NormalClose();
            GameApp.Mode = GameMode.Fetched;
            viewManager.GotoScreenForward("PlayGroundScreen");
        });
    }
}
