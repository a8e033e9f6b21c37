/// <summary>
/// Kind of game session, numbered 0 to 2 in declaration order.
/// </summary>
public enum GameMode
{
    /// <summary> 正常游戏 </summary>
    Normal,
    /// <summary> 每日挑战 </summary>
    Daily,
    /// <summary> 拉取好友题库 </summary>
    Fetched
}
