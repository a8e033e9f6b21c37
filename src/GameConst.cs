/// <summary>
/// Shared string keys: data recorder names, the hint item ID and a game-parameter category;
/// "apprecorder" and "hint" match literals GameCheat uses.
/// </summary>
public abstract class GameConst {
    public const string NormalRecorder = "hintrecorder";
    public const string AppRecorder = "apprecorder";
    public const string EventRecorder = "eventrecorder";
    public const string DailyRecorder = "dailyrecorder";
    public const string CreatePuzzleRecorder = "create_puzzle_recorder";

    public const string HintItemID = "hint";

    public const string CATEG_GAME_PARAMS = "gameparams";
}
