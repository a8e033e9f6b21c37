/// <summary>
/// String keys for game events: invite button updates, an interstitial ad failure, and banner hide
/// and show. Listeners match on the string value, which for the invite entry differs from its
/// constant name.
/// </summary>
public static class GameEventType
{
    /// <summary>
    /// 打开邀请界面
    /// </summary>
    public const string DoInviteBtnUpdate = "SetDoInviteBtn";

    /// <summary>
    /// 广告界面：全屏广告展示异常
    /// </summary>
    public const string AD_INTERSTITIAL_HIDE = "adinterstitial_hide";

    /// <summary>
    /// 广告界面：banner广告隐藏
    /// </summary>
    public const string AD_BANNER_HIDE = "adbanner_hide";
    /// <summary>
    /// 广告界面：banner广告出现
    /// </summary>
    public const string AD_BANNER_SHOW = "adbanner_show";
}
