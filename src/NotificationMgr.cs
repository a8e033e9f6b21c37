/*
 * Schedules a single repeating daily-challenge reminder under a fixed notification id, so each
 * call replaces the earlier one. Init runs the start-up variant, which reads the reminder time,
 * picks a random localized message and, only on a valid daily day, derives the day offset from
 * GameApp.levelMgr, so that manager must be initialized first. The variant for a finished daily
 * level always schedules one day ahead.
 */
using RalbeVex.Public;
using SimpleJSON;
using UnityEngine;

public static class NotificationMgr
{

    /// <summary>
    /// 每日一题notificationid
    /// </summary>
    private const int dailyPuzzleNotificationId = 99;

    /// <summary>
    /// These are overwritten whenever the configured time is parsed; a part that fails to parse
    /// becomes 0.
    /// </summary>
    private static int notifyHour = 18;

    static int notifyMinute;


    public static void Init ()
    {
        ModifyDailyNotificationOnRun (GetNotifacationMessages());
    }

	/// <summary>
	/// 获取当前语言的通知内容列表
	/// </summary>
	/// <returns>The notifacation message.</returns>
	public static JSONArray GetNotifacationMessages ()
	{
        var messages = AY_Data.GetJsonNode(AY_Localization.Language, "NotifacationMessages").AsArray;
	    return messages;
	}

	/// <summary>
	/// 更新已经设定的每日一题提示 -- 在每次程序打开时设定/修改
	/// </summary>
	private static void ModifyDailyNotificationOnRun (JSONArray notificationMessages)
	{
        // The time is "hours:minutes", e.g. "18:30"; a value with no colon leaves one element and
        // time[1] throws.
        string[] time = AY_Data.GetString("appparams", "dp_nt_t", ParamsUtils.GetDefault <string>("dp_nt_t")).Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
        int.TryParse(time[0], out notifyHour);
        int.TryParse(time[1], out notifyMinute);

		var title = AY_Localization.GetText ("NotifacationAndroidTitle");
		var ticker = AY_Localization.GetText ("NotifacationAndroidTicker");

	    // The int Random.Range excludes its upper bound, so any index in the array can be picked.
	    var content = (string)notificationMessages[Random.Range (0, notificationMessages.Count)];

	    
	    var repeat = true;

        LevelMgr levelMgr = GameApp.levelMgr;
        // Outside the daily table's range nothing is scheduled, and any existing reminder is not
        // removed here.
        if (levelMgr.IsReasonableDailyLevel)
        {
	        if (levelMgr.IsEffectiveDailyLevel)
	        {
		        // An offset of 0 schedules for today, since today's challenge is still open.
		        AY_Notification.AddNotification(title, content, ticker, content, dailyPuzzleNotificationId, 0, notifyHour, notifyMinute, repeat, string.Empty);
	        }
	        else
	        {
				// 每日挑战提示出现在完成关卡的第二天
		        int dayOffset = levelMgr.NextEffectiveDailyLevel - levelMgr.CurrentDailyLevel;
                // If today is day 10 and the next effective day is 12, the reminder starts two
                // days ahead.
                AY_Notification.AddNotification(title, content, ticker, content, dailyPuzzleNotificationId, dayOffset, notifyHour, notifyMinute, repeat, string.Empty);
	        }
        }
	}

	/// <summary>
	/// 更新已经设定的每日一题提示 -- 在每日一题完成后调用
	/// </summary>
	public static void ModifyDailyNotificationOnDailyFinished ()
	{
        string[] time = AY_Data.GetString("appparams", "dp_nt_t", ParamsUtils.GetDefault<string>("dp_nt_t")).Split(new char[] { ':' }, System.StringSplitOptions.RemoveEmptyEntries);
        int.TryParse(time[0], out notifyHour);
        int.TryParse(time[1], out notifyMinute);
        JSONArray messages = GetNotifacationMessages();
		var title = AY_Localization.GetText ("NotifacationAndroidTitle");
		var ticker = AY_Localization.GetText ("NotifacationAndroidTicker");

		// The message is picked again, so it can differ from the start-up one.
		var content = (string)messages [Random.Range (0, messages.Count)];
		var repeat = true;

		// 续关提示 -- 覆盖式发送
		AY_Notification.AddNotification (title, content, ticker, content, dailyPuzzleNotificationId, 
			1, notifyHour, notifyMinute, repeat, string.Empty);

		// 发送完毕
	}
}
