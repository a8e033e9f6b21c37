/*
 * Runs debug command strings. Each command is first offered to AY_Backdoor, and only if that does
 * not handle it is it lowercased and matched here. "gotolevel" followed by a number rewrites saved
 * level progress through GotoLevel; fixed words toggle player test flags, IAP test mode or hint
 * counts. A matched command shows a "success" alert unless showAlert is false, and a command
 * matched nowhere does nothing.
 */
using RalbeVex.Public;
using System.Collections.Generic;

public class GameCheat {
    private static Dictionary<string, int> hp;

    public static void ExecuteCheatCode(string code, bool showAlert = true) {
        // The backdoor sees the command in its original case.
        if(AY_Backdoor.DealCommand(code) == true) { return; }

        // Lowercasing here makes the gotolevel prefix and the switch cases case-insensitive.
        code = code.ToLower();
        bool cheatingSuccess = false;

        if (code.StartsWith("gotolevel")) {
            // Returns whether or not the jump succeeded; the alert shows only on success.
            if (GotoLevel(code) && showAlert) {
                AY_Utils.OpenAlertDialog("Backdoor", code + " success.", "OK");
            }
            return;
        }

        switch (code) {
            case "rich":
                // Hints are added through HintMgr only when the backdoor does not handle "rich"
                // itself.
                if(!AY_Backdoor.DealCommand("rich")) {
                    HintMgr.IncreaseHint(999, 5, "999_0", 0.017f);
                    cheatingSuccess = true;
                }
                break;
            case "poor":
                // Consumes the player's whole current hint count, leaving zero.
                var count = AY_ItemMgr.GetItemCount("hint");
                AY_ItemMgr.ConsumeItem("hint", count);
                cheatingSuccess = true;
                break;
            case "buyfree":
                AY_IAPMgr.isTestMode = true;
                cheatingSuccess = true;
                break;
            case "buyfreeclose":
                AY_IAPMgr.isTestMode = false;
                cheatingSuccess = true;
                break;
            case "unlockall":
                // Sets saved progress to the last level, then reloads the player's local record so
                // it takes effect.
                AY_Data.SetInt("apprecorder", "Level", GameApp.levelMgr.levelCount);
                GameApp.player.GetLocalRecoder();
                cheatingSuccess = true;
                break;
            case "showcmpl":
                GameApp.player._win_all_panel_test = true;
                cheatingSuccess = true;
                break;
            case "showpack":
                GameApp.player._win_main_panel_test = true;
                cheatingSuccess = true;
                break;
            case "showrate":
                GameApp.player._win_main_panel_test = true;
                GameApp.player._rate_test = true;
                cheatingSuccess = true;
                break;
            case "showqu":
                GameApp.player._win_main_panel_test = true;
                GameApp.player._qu_test = true;
                cheatingSuccess = true;
                break;
            case "noninvitable":
                GameApp.player._non_invitable_friends_test = true;
                cheatingSuccess = true;
                break;
            case "resumeinvitable":
                GameApp.player._non_invitable_friends_test = false;
                cheatingSuccess = true;
                break;
            case "showdpbegin":
                cheatingSuccess = true;
                // Turns off the generic alert because this command opens its own dialog with the
                // level manager's string.
                showAlert = false;
                AY_Utils.OpenAlertDialog("dp_begin:", GameApp.levelMgr.GetDpBeginString(), "OK");
                break;
        }
        if (cheatingSuccess && showAlert) {
            AY_Utils.OpenAlertDialog("Backdoor", code + " success.", "OK");
        }
    }

    /// <summary>
    /// Parses the number after "gotolevel" and stores it as saved progress. Example: "gotolevel12"
    /// gives 12; "gotolevel" alone or "gotolevelx" returns false and changes nothing. With
    /// levelCount 100, "gotolevel500" is stored as 101, provided it is not below the top level.
    /// </summary>
    private static bool GotoLevel(string code) {
        if (code.Length <= 9) return false;
        if (code.Substring(0, 9) != "gotolevel") return false;
        int jump;
        var success = int.TryParse(code.Substring(9), out jump);
        if (!success) return false;
        var topLevel = GameApp.levelMgr.ConvertToLevel(GameApp.player.TopMainLevel, GameApp.player.TopSubLevel);
        if (jump < topLevel) return false; // can't jump back
        if (jump > GameApp.levelMgr.levelCount)
            jump = GameApp.levelMgr.levelCount + 1;
        // Same store and key that unlockall writes; GetLocalRecoder reloads the player from it.
        AY_Data.SetInt("apprecorder", "Level", jump);
        GameApp.player.GetLocalRecoder();
        return true;
    }
}
