/*
 * Collects gameplay, purchase, ad, social and sync analytics events, keeps a persistent JSON
 * record of player state, and passes each event to AY_GTA_Uploader. Init has to run first: it
 * loads the saved params file, merges caller-supplied info over it, fills device and ad lookup
 * data, then BindSysEvent sends the install and open events and registers pause and day-end
 * handlers. Most public Trackevent methods build a small JSON object with event_name and
 * positional v1..v8 or vt fields, sometimes run an EventDo hook that updates counters in the
 * shared paramsJson and writes it to disk, then call TrackEvent. TrackEvent adds runtime fields
 * and an MD5 signature, uploads, and forwards the event to the Facebook and Adjust extensions.
 */
using UnityEngine;
using SimpleJSON;
using System;
using RalbeVex.Private;

namespace RalbeVex.Public
{
	/// <summary>
	/// Every member is static, so there is one shared analytics state per process; many methods
	/// index paramsJson without a null check and therefore depend on Init or an earlier lazy
	/// initializer having created it.
	/// </summary>
	public class AY_GTA {

		/// <summary>
		/// Used as the registration key when BindSysEvent hands the pause handler to
		/// AY_Helper.AddOnSystem.
		/// </summary>
		public const string logTag = "gta";
		/// <summary>
		/// Written to paramsJson gta_ver by InitSysParams; when a stored gta_ver differs, the old
		/// number is kept in gta_last_ver before being replaced.
		/// </summary>
		public const int version = 200;

		/// <summary>
		/// File name for the whole serialized paramsJson, read once in ReadParamsInfo during Init
		/// and rewritten in full by WriteParamsInfo after each state-changing hook.
		/// </summary>
		const string paramsName = "gta_params.jsn";
		/// <summary>
		/// Persisted player record: device and app fields, current and max level, coins, items,
		/// open and play-time counters, plus nested levelid_N, stageid_X, ad_info, event_info and
		/// popup_view objects that the counting helpers create on first use.
		/// </summary>
		private static JSONNode paramsJson = null;
		/// <summary>
		/// In-memory per-event tables mapping positional keys such as v1 to readable names; filled
		/// by InitTrackeventDescTable and TrackeventSetDescTable and never written to disk.
		/// </summary>
		private static JSONNode paramsTrans = null;
		/// <summary>
		/// Holds curr_event_from and prev_event_from, the last two origins set through
		/// TrackeventSetEventFrom, which many events report as event_from.
		/// </summary>
		private static JSONNode gtaIAPFrom = null;
		/// <summary>
		/// Holds cur_scene and pre_scene for screen_enter events; lives only in memory, so scene
		/// history starts empty on every launch.
		/// </summary>
		private static JSONNode runtimeParams = null;
		/// <summary>
		/// The level in progress: level_id, level_begin_time and play_seconds accumulated across
		/// pauses; created by EventDoLevelBegin and set to null by TrackeventLevelEnd.
		/// </summary>
		private static JSONNode currentLevelInfo = null;
		/// <summary>
		/// Timer state for a challenge (begin_time and paused-over play_seconds), created by
		/// TrackeventChallengeBegin and read by GetCurrentChallengePlaySeconds.
		/// </summary>
		private static JSONNode currentChallengeInfo = null;
		/// <summary>
		/// Tally of item id to quantity used during the current level, filled by EventDoItemUse and
		/// reported as v2 of level_end.
		/// </summary>
		private static JSONNode useItems = null;
		/// <summary>
		/// One-shot flag set by ReserveUseItems; the next RmvUseItems keeps the tally instead of
		/// clearing it, then resets the flag.
		/// </summary>
		private static bool reserveUseItems = false;

		/// <summary>
		/// The first registration for an event name wins: if a table already exists this returns
		/// without change. The lookup also creates paramsTrans when needed, which lets the next
		/// line index it. Storing a ToString/Parse round trip keeps later changes to the caller's
		/// node out of the stored table.
		/// </summary>
		public static void TrackeventSetDescTable(string eventName, JSONNode paramsDesc) {
			if (TrackeventGetDescTable(eventName) != null) {
				return;
			}
			paramsTrans [eventName] = JSONNode.Parse (paramsDesc.ToString ());
		}

		/// <summary>
		/// Returns a fresh copy, so callers can edit the result without touching the stored table;
		/// returns null when the event has no table.
		/// </summary>
		public static JSONNode TrackeventGetDescTable(string eventName) {
			if (paramsTrans == null) {
				paramsTrans = JSONNode.Parse ("{}");
			}
			// With SimpleJSON a missing key yields a placeholder that compares equal to null,
			// which is how absence is detected here and throughout the file.
			JSONNode descTable = paramsTrans [eventName];
			if (descTable != null) {
				return JSONNode.Parse (descTable.ToString ());
			}
			return null;
		}

		/// <summary>
		/// Shifts scene history by one step: after calls with "A" then "B", cur_scene is "B" and
		/// pre_scene is "A". A null name is stored as an empty string.
		/// </summary>
		public static void TrackeventSetCurrScene(string sceneName) {
			if (runtimeParams == null) {
				runtimeParams = JSONNode.Parse ("{}");
			}
			// On the first call there is no cur_scene yet, so pre_scene stays absent and
			// getPreviousSceneName returns an empty string.
			if (runtimeParams ["cur_scene"] != null) {
				runtimeParams ["pre_scene"] = runtimeParams ["cur_scene"].Value;
			}
			runtimeParams ["cur_scene"] = (sceneName == null ? string.Empty : sceneName);
		}

		/// <summary>
		/// Returns an empty string before any scene has been set, so screen_enter never reports
		/// null.
		/// </summary>
		static string getCurrentSceneName() {
			if (runtimeParams != null && runtimeParams ["cur_scene"] != null) {
				return runtimeParams ["cur_scene"].Value;
			}
			return string.Empty;
		}

		static string getPreviousSceneName() {
			if (runtimeParams != null && runtimeParams ["pre_scene"] != null) {
				return runtimeParams ["pre_scene"].Value;
			}
			return string.Empty;
		}

		/// <summary>
		/// Stores "view.name" and pushes the former value into prev_event_from. Example:
		/// ("buy","Shop") then ("watch","Main") leaves curr "Main.watch" and prev "Shop.buy". A
		/// null view or name is concatenated as empty text, giving for example ".buy".
		/// </summary>
		public static void TrackeventSetEventFrom(string eventFromName, string viewName) {
			string eventFromViewAndName = string.Empty;
			if (gtaIAPFrom == null) {
				gtaIAPFrom = JSONNode.Parse ("{}");
			}
			eventFromViewAndName = viewName + "." + eventFromName;
			gtaIAPFrom ["prev_event_from"] = gtaIAPFrom ["curr_event_from"];
			gtaIAPFrom ["curr_event_from"] = eventFromViewAndName;
		}

		/// <summary>
		/// Sets cur_level unconditionally but raises max_level only under the guard below; an
		/// absent max_level is treated as 1 for the comparison.
		/// </summary>
		public static void TrackeventSetCurrLevel(int levelNum)
		{
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}

			int maxLevel = 1;
			if (paramsJson ["max_level"] != null) {
				maxLevel = paramsJson ["max_level"].AsInt;
			}
			paramsJson["cur_level"].AsInt = levelNum;

			// 这个函数会伪在relax场景，也有可能伪在不应该做大计数的地方。这些都是错误的.
			// 这里做一些限制，当玩家当前处理正常范围，而且已经挑战到后面的关卡时，大于之前值则使用。
			int maxLevelLimit = 10000; 
			// Accepts levels from 0 to 10000 that exceed the stored maximum, or any in-range level
			// when the stored maximum is above 10000. Example: max 12 and level 15 gives max 15;
			// level 8 leaves 12; a stored max of 20000 with level 3 resets max to 3.
			if (levelNum >= 0 && levelNum <= maxLevelLimit && (maxLevel > maxLevelLimit || levelNum > maxLevel)) {
				paramsJson["max_level"].AsInt = levelNum;
			}
		}

		// 给其它程序使用，不建议给活动使用
		// 用于上报IAP等嵌入式调用方式，不经过UI打开的参数万能方式.
		// 例如：看视频请求获取金币，iap_from = reward_video

		public static string TrackeventGetEventFrom()
		{
			string eventFrom = string.Empty;
			if (gtaIAPFrom == null) {
				gtaIAPFrom = JSONNode.Parse ("{}");
			}
			if (gtaIAPFrom ["curr_event_from"] != null) {
				eventFrom += gtaIAPFrom ["curr_event_from"].Value;
			}
			if (gtaIAPFrom ["prev_event_from"] != null) {
				eventFrom = eventFrom + "@" + gtaIAPFrom ["prev_event_from"].Value;
			}
			return eventFrom;
		}

		// v1 is_update = 0|1
		// v2 model
		// v3 sys_ver
		// v4 ui_lang
		// v5 timezone
		// v6 last_ver
		// v7 country_code
		public static void TrackeventInstall(int is_update)
		{
			// v6 carries the previous app version only for an update (is_update == 1).
			// EventDoInstall runs before TrackEvent so the install time it records is already in
			// the base params of this same upload.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "install";
			eventJson ["v1"].AsInt = is_update;
			eventJson ["v2"] = GetModel ();
			eventJson ["v3"] = GetSysVer ();
			// Takes the first two letters of Unity's SystemLanguage enum name, for example
			// "English" becomes "En".
			eventJson ["v4"] = Application.systemLanguage.ToString ().Substring (0, 2);
			eventJson ["v5"] = GetTimezone ();
			eventJson ["v6"] = (is_update == 1 ? GetLastVer () : string.Empty);
			eventJson ["v7"] = GetLocaleCountry ();
			EventDoInstall (eventJson);
			TrackEvent (eventJson);
		}

		// v1 items
		// v2 coins
		// v3 curr_play_seconds
		// v4 today_play_seconds
		// v5 event_from
		// v6 sys_ver
		// v7 ui_lang
		// v8 timezone
		public static void TrackeventClose()
		{
			// v3 must be read before v4: GetCurrPlaySeconds adds the current session length to the
			// stored daily total as a side effect, so v4 then includes this session.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "close";
			eventJson ["v1"] = GetItems ();
			eventJson ["v2"].AsInt = GetCoins ();
			eventJson ["v3"].AsInt = GetCurrPlaySeconds ();
			eventJson ["v4"].AsInt = GetTodayPlaySeconds ();
			eventJson ["v5"] = TrackeventGetEventFrom ();
			eventJson ["v6"] = GetSysVer ();
			eventJson ["v7"] = Application.systemLanguage.ToString ().Substring (0, 2);
			eventJson ["v8"] = GetTimezone ();
			EventDoClose (eventJson);
			TrackEvent (eventJson);
		}

		// v1 items
		// v2 coins
		// v3 resume
		// v4 today_open_times
		// v5 last_open_time
		// v6 local_today_open_times
		public static void TrackeventOpen(int isResume)
		{
			// AddOpenCount runs first so v4 and v6 include this open. EventDoOpen runs after the
			// fields are filled, so v5 is the time of the previous open, while the "o" count added
			// by TrackEvent already includes this one.
			AddOpenCount ();
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "open";
			eventJson ["v1"] = GetItems ();
			eventJson ["v2"].AsInt = GetCoins ();
			eventJson ["v3"].AsInt = isResume;
			eventJson ["v4"].AsInt = GetTodayOpenTimes ();
			eventJson ["v5"].AsInt = GetLastOpenTime ();
			eventJson ["v6"].AsInt = GetLocalTodayOpenTimes ();
			EventDoOpen (eventJson);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Defaults to level 1 when no current level has been stored.
		/// </summary>
		public static int TrackeventGetCurLevel()
		{
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}
			if (paramsJson ["cur_level"] != null) {
				return paramsJson ["cur_level"].AsInt;
			}
			else {
				return 1;
			}
		}

		/// <summary>
		/// Only raises the stored maximum; a lower or equal levelId is ignored.
		/// </summary>
		public static void TrackeventSetMaxLevel(int levelId)
		{
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}
			if (paramsJson ["max_level"] == null || paramsJson ["max_level"].AsInt < levelId) {
				paramsJson ["max_level"].AsInt = levelId;
			}
		}

		/// <summary>
		/// With no max_level stored, the current level (or its default of 1) stands in as the
		/// maximum.
		/// </summary>
		public static int TrackeventGetMaxLevel()
		{
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}
			if (paramsJson ["max_level"] != null) {
				return paramsJson ["max_level"].AsInt;
			}
			else {
				return TrackeventGetCurLevel ();
			}
		}

		// v1 items
		// v2 coins
		// v3 level_difficulty
		// v4 level_num_played
		// v5 level_answer
		public static void TrackeventLevelBegin(int levelNum, int levelDifficulty = 0, string levelAnswer = "")
		{
			// Setting the level first makes levelId and the levelid_N record refer to the new
			// level. v4 is read before EventDoLevelBegin increments num_played, so the first play
			// of a level reports 0.
			TrackeventSetCurrLevel (levelNum);
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "level_begin";
			int levelId = TrackeventGetCurLevel ();
			JSONNode levelInfo = GetEventLevelInfo (levelId);
			eventJson ["v1"] = GetItems ();
			eventJson ["v2"].AsInt = GetCoins ();
			eventJson ["v3"].AsInt = levelDifficulty;
			eventJson ["v4"].AsInt = levelInfo ["num_played"].AsInt;
			eventJson ["v5"] = (levelAnswer == null ? string.Empty : levelAnswer);
			EventDoLevelBegin (eventJson);
			TrackEvent (eventJson);
		}

		// v1 level_passed
		// v2 items_used
		// v3 level_difficulty
		// v4 success_num
		// v5 failure_num
		// v6 levelLastTime
		// v7 levelTrynum
		// v8 levelScore
		public static void TrackeventLevelEnd(int levelPassed = 0, int levelDifficulty = 0, int levelTrynum = 0, int levelScore = 0)
		{
			// Duration is computed only when the recorded level matches the current level,
			// otherwise it is 0. Example: begin 1000, pause at 1030 (30 s stored), resume at 1100,
			// end at 1120 gives 1120 - 1100 + 30 = 50 seconds.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "level_end";
			int levelId = TrackeventGetCurLevel ();
			int levelLastTime = 0;
			if (currentLevelInfo != null && currentLevelInfo ["level_id"].AsInt == levelId) {
				int levelPlaySeconds = 0;
				if (currentLevelInfo ["play_seconds"] != null) {
					levelPlaySeconds = currentLevelInfo ["play_seconds"].AsInt;
				}
				levelLastTime = AY_Utils.GetUtcDtSec () - currentLevelInfo ["level_begin_time"].AsInt + levelPlaySeconds;
			}
			// Clearing the level record means a repeated level_end without a new level_begin
			// reports a duration of 0.
			currentLevelInfo = null;
			JSONNode levelInfo = GetEventLevelInfo (levelId);
			eventJson ["v1"].AsInt = levelPassed;
			eventJson ["v2"] = GetItemsUsed ();
			eventJson ["v3"].AsInt = levelDifficulty;
			// Success and failure counts are read before EventDoLevelEnd adds this result, so they
			// cover earlier attempts only.
			eventJson ["v4"].AsInt = levelInfo ["num_succ"].AsInt;
			eventJson ["v5"].AsInt = levelInfo ["num_fail"].AsInt;
			eventJson ["v6"].AsInt = levelLastTime;
			eventJson ["v7"].AsInt = levelTrynum;
			eventJson ["v8"].AsInt = levelScore;
			EventDoLevelEnd (eventJson);
			TrackEvent (eventJson);
		}

		// 挑战关开始
		public static void TrackeventChallengeBegin()
		{
			// The count is incremented before it is read, so v1 and v2 include this start; a new
			// timer object replaces any previous challenge timer.
			string eventName = "challenge_begin";
			AddEventCount (eventName);
			currentChallengeInfo = JSONNode.Parse ("{}");
			currentChallengeInfo ["begin_time"].AsInt = AY_Utils.GetUtcDtSec();
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = eventName;
			eventJson ["v1"].AsInt = GetEventCount (eventName);
			eventJson ["v2"].AsInt = GetEventTodayCount (eventName);
			TrackEvent (eventJson);
		}

		// 挑战关结束
		// v1 total_count
		// v2 today_count
		// v3 challengeRet
		// v4 play_seconds
		// v5 levelCount
		public static void TrackeventChallengeEnd(int challengeRet, int levelCount)
		{
			// The challenge timer is not cleared here, so v4 is measured from the last
			// ChallengeBegin, corrected for pauses; without any begin it reports 0.
			string eventName = "challenge_end";
			AddEventCount (eventName);
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = eventName;
			eventJson ["v1"].AsInt = GetEventCount (eventName);
			eventJson ["v2"].AsInt = GetEventTodayCount (eventName);
			eventJson ["v3"].AsInt = challengeRet;
			eventJson ["v4"].AsInt = GetCurrentChallengePlaySeconds ();
			eventJson ["v5"].AsInt = levelCount;
			TrackEvent (eventJson);
		}

		// v1 button_name
		// v2 view_name
		public static void TrackeventButtonClick(string buttonName, string viewName)
		{
			// Plain pass-through of the two strings; unlike most events, null arguments are not
			// replaced by empty strings here.
			string eventName = "btn_click";
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = eventName;
			eventJson ["v1"] = buttonName;
			eventJson ["v2"] = viewName;
			TrackEvent (eventJson);
		}

		// v1 state
		// v2 source
		public static void TrackeventDailyLevelEnter(int state = 0, string source = "HomeScreen") {
			// Defaults describe an entry from the home screen with state 0.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "daily";
			eventJson ["v1"].AsInt = state;
			eventJson ["v2"] = source;
			TrackEvent (eventJson);
		}

		public static void TrackeventScreenEnter(string sceneName)
		{
			// Updating scene history first makes v1 the new scene and v2 the scene it replaced.
			TrackeventSetCurrScene (sceneName);
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "screen_enter";
			eventJson ["v1"] = getCurrentSceneName ();
			eventJson ["v2"] = getPreviousSceneName ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventIapUpdate()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_update";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 buy_result : 开始
		// v2 item_id : 购买品ID
		// v3 iap_price : 购买项价格
		// v4 event_from
		// v5 ItemIapNum
		// v6 iap_method : purchase/join
		// v8 developer_payload
		public static void TrackeventIapBegin(string itemId, JSONNode itemInfo, string iapMethod, string developerPayload = "")
		{
			// v1 is fixed at 0 for a begin; v3 is empty when the item info has no iap_price, and
			// v6 is 1 only for the exact method string "purchase".
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_begin";
			eventJson ["v1"].AsInt = 0;
			eventJson ["v2"] = (itemId == null ? string.Empty : itemId);
			eventJson ["v3"] = (itemInfo == null || itemInfo ["iap_price"] == null ? string.Empty : itemInfo ["iap_price"].Value);
			eventJson ["v4"] = TrackeventGetEventFrom ();
			eventJson ["v5"].AsInt = GetIapNum ();
			eventJson ["v6"].AsInt = (iapMethod == "purchase" ? 1 : 0);
			eventJson ["v8"] = (developerPayload == null ? string.Empty : developerPayload);
			TrackEvent (eventJson);
		}

		// v1 buy_result : 0 NotBegin 1 Success 2 Failed 3 Cancel 4 Unknown
		// v2 item_id : 购买品ID
		// v3 iap_price : 购买项价格
		// v4 event_from
		// v5 ItemIapNum
		// v6 iap_method : purchase/join
		// v7 fail_reason
		// v8 developer_payload
		// vt iap_detail.
		public static void TrackeventIapEnd(string itemId, JSONNode itemInfo, int iapResult, string iapMethod, string iapDetail, string failReason = "", string developerPayload = "")
		{
			// v1 is sent as the result number's text, and v3 falls back to "0". v5 is read before
			// EventDoIapEnd counts a successful purchase, while the "isc" field added later by
			// TrackEvent already includes it.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_end";
			eventJson ["v1"] = iapResult.ToString ();
			eventJson ["v2"] = (itemId == null ? string.Empty : itemId);
			eventJson ["v3"] = (itemInfo == null || itemInfo ["iap_price"] == null ? "0" : itemInfo ["iap_price"].Value);
			eventJson ["v4"] = TrackeventGetEventFrom ();
			eventJson ["v5"].AsInt = GetIapNum ();
			eventJson ["v6"].AsInt = (iapMethod == "purchase" ? 1 : 0);
			eventJson ["v7"] = (failReason == null ? string.Empty : failReason);
			eventJson ["v8"] = (developerPayload == null ? string.Empty : developerPayload);
			eventJson ["vt"] = (iapDetail == null ? string.Empty : iapDetail);
			EventDoIapEnd (eventJson);
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventIapRestoreBegin()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_restore_begin";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 success
		// v3 fail_reason
		public static void TrackeventIapRestoreEnd(bool isSuccess, string failReason = "")
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_restore_end";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"].AsInt = (isSuccess ? 1 : 0);
			eventJson ["v3"] = (failReason == null ? string.Empty : failReason);
			TrackEvent (eventJson);
		}

		// v1 event_from | auto
		// v2 iap_key
		// v3 con | uncon
		// vt iap_detail
		public static void TrackeventIapRestoreDone(string iapKey, bool isAuto, bool isConsumable, string iapDetail)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "iap_restore_done";
			// Automatic restores report the literal "auto" instead of the current event origin.
			eventJson ["v1"] = (isAuto ? "auto" : TrackeventGetEventFrom ());
			eventJson ["v2"] = (iapKey == null ? string.Empty : iapKey);
			eventJson ["v3"] = (isConsumable ? "con" : "uncon");
			eventJson ["vt"] = (iapDetail == null ? string.Empty : iapDetail);
			TrackEvent (eventJson);
		}

		// v1 button_name
		public static void TrackeventStartClick(string btnName)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "start_click";
			eventJson ["v1"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 stage_id
		// v2 items
		// v3 coins
		public static void TrackeventStageBegin(string stageId)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "stage_begin";
			eventJson ["v1"] = (stageId == null ? string.Empty : stageId);
			eventJson ["v2"] = GetItems ();
			eventJson ["v3"].AsInt = GetCoins ();
			TrackEvent (eventJson);
		}

		// 注意：此接口限制同一个stage_id只会上报一次.
		// v1 stage_id
		// v2 items
		// v3 coins
		public static void TrackeventStageEnd(string stageId)
		{
			// Reports stage_end only the first time a stageId passes; later calls just increment
			// num_pass. Null and empty ids share the key "stageid_". The count is not saved here
			// and reaches the file with the next WriteParamsInfo.
			stageId = stageId == null ? string.Empty : stageId;
			string stageKey = "stageid_" + stageId;
			if (paramsJson [stageKey] ["num_pass"] != null) {
				paramsJson [stageKey] ["num_pass"].AsInt = paramsJson [stageKey] ["num_pass"].AsInt + 1;
				return; // 已报过此 stage
			}

			paramsJson [stageKey] ["num_pass"].AsInt = 1;
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "stage_end";
			eventJson ["v1"] = stageId;
			eventJson ["v2"] = GetItems ();
			eventJson ["v3"].AsInt = GetCoins ();
			TrackEvent (eventJson);
		}

		// v1 stage_id
		// v2 iap_price
		// v3 item_get_method
		public static void TrackeventStageUnlock(string stageId, string iapPrice = "0", string itemGetMethod = "1")
		{
			// An empty or null get method is replaced by "1" before use.
			if (string.IsNullOrEmpty (itemGetMethod)) {
				itemGetMethod = "1";
			}
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "stage_unlock";
			eventJson ["v1"] = (stageId == null ? string.Empty : stageId);
			eventJson ["v2"] = (iapPrice == null ? string.Empty : iapPrice);
			eventJson ["v3"] = (itemGetMethod == null ? string.Empty : itemGetMethod);
			eventJson ["v4"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 item_id
		// v2 item_num
		// v3 get_method : 购买其他道具
		public static void TrackeventItemGot(string itemId, int itemNum = 1, int itemGetMethod = 3)
		{
			// EventDoItemGot adds itemNum to the locally tracked inventory before the upload.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "item_got";
			eventJson ["v1"] = (itemId == null ? string.Empty : itemId);
			eventJson ["v2"].AsInt = itemNum;
			eventJson ["v3"].AsInt = itemGetMethod;
			eventJson ["v4"] = TrackeventGetEventFrom ();
			EventDoItemGot (eventJson);
			TrackEvent (eventJson);
		}

		// v1 item_id
		// v2 item_num
		// v3 item_num
		// v5 itemUseTag
		// v6 level_status
		public static void TrackeventItemUse(string itemId, int itemUseNum = 1, string levelStatus = "", string itemUseTag = "")
		{
			// v3 is the count reported by AY_ItemMgr at call time, read before EventDoItemUse
			// adjusts the locally tracked inventory.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "item_use";
			eventJson ["v1"] = (itemId == null ? string.Empty : itemId);
			eventJson ["v2"].AsInt = itemUseNum;
			eventJson ["v3"].AsInt = AY_ItemMgr.GetItemCount (itemId);
			eventJson ["v5"] = (itemUseTag == null ? string.Empty : itemUseTag);
			eventJson ["v6"] = (levelStatus == null ? string.Empty : levelStatus);
			EventDoItemUse (eventJson);
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 share_type : facebook
		// v3 share_content
		// v4 puzzle_id
		public static void TrackeventShare(string shareType, string shareContent, string puzzleId)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "share";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (shareType == null ? string.Empty : shareType);
			eventJson ["v3"] = (shareContent == null ? string.Empty : shareContent);
			eventJson ["v4"] = (puzzleId == null ? string.Empty : puzzleId);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Sends no event: it lowers the stored coin total through SetInfo without saving, for
		/// example 100 coins and coinNum 30 give 70; the new value is written with the next
		/// WriteParamsInfo.
		/// </summary>
		public static void TrackeventCoinUse(int coinNum)
		{
			int coins = GetCoins ();
			JSONNode infoParams = JSONNode.Parse ("{}");
			infoParams ["coins"].AsInt = coins - coinNum;
			SetInfo (infoParams);
		}

		// coin_num：  单次购买数量
		// coin_iap_price 示例：1.99
		// CoinGetMethod 1:现金购买 2:软物品兑换
		public static void TrackeventCoinGot(int coinNum, string coinIapPrice, string coinGetMethod = "1")
		{
			// v1 is the coin total before the gain; EventDoCoinGot then stores v1 + v2, for
			// example 70 + 50 = 120.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "coin_got";
			eventJson ["v1"].AsInt = GetCoins ();
			eventJson ["v2"].AsInt = coinNum;
			eventJson ["v3"] = coinGetMethod;
			eventJson ["v4"] = TrackeventGetEventFrom ();
			eventJson ["v5"] = (coinIapPrice == null ? string.Empty : coinIapPrice);
			EventDoCoinGot (eventJson);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Shared sender for all settings events; the wrappers below only fix the set_id string.
		/// </summary>
		public static void TrackeventSet(string setId)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "set";
			eventJson ["v1"] = (setId == null ? string.Empty : setId);
			TrackEvent (eventJson);
		}

		// v1 = notifications_on|music_on|sound_on [off] | restart | enter | exit
		public static void TrackeventSetNotificationsOn()
		{
			TrackeventSet ("notifications_on");
		}
		public static void TrackeventSetNotificationsOff()
		{
			TrackeventSet ("notifications_off");
		}
		public static void TrackeventSetMusicOn()
		{
			TrackeventSet ("music_on");
		}
		public static void TrackeventSetMusicOff()
		{
			TrackeventSet ("music_off");
		}
		public static void TrackeventSetSoundOn()
		{
			TrackeventSet ("sound_on");
		}
		public static void TrackeventSetSoundOff()
		{
			TrackeventSet ("sound_off");
		}
		public static void TrackeventSetRestart()
		{
			TrackeventSet ("restart");
		}
		public static void TrackeventSetEnter()
		{
			TrackeventSet ("enter");
		}
		public static void TrackeventSetExit()
		{
			TrackeventSet ("exit");
		}

		// v1 adProvider
		// v2 adTag
		// v3 total_count
		// v4 today_count
		// v5 isLastAdFailed
		// v6 items
		public static void TrackeventAdView(string adType, string adProvider, string adTag, bool isLastAdFailed = false)
		{
			// Event name and provider are shortened through the ad lookup tables: a type
			// containing "reward_video" gives "ad_view_rv", and a provider containing "applovin"
			// gives "al". Unmatched types keep plain "ad_view" and unmatched providers are sent as
			// given.
			JSONNode eventJson = JSONNode.Parse ("{}");
			string subType = TrackeventGetAdData ("ad_type", adType);
			string subProvider = TrackeventGetAdData ("ad_provider", adProvider);
			eventJson ["event_name"] = (subType == null ? "ad_view" : string.Format("ad_view_{0}", subType));
			string eventExtType = eventJson ["event_name"].Value;
			// Counts are keyed by the full event name, so each ad type suffix keeps its own total
			// and daily count; the increment comes before the reads, so v3 and v4 include this
			// view.
			AddAdCount (eventExtType);
			eventJson ["v1"] = (subProvider == null ? (adProvider == null ? string.Empty : adProvider) : subProvider);
			eventJson ["v2"] = (adTag == null ? string.Empty : adTag);
			eventJson ["v3"].AsInt = GetAdCount (eventExtType);
			eventJson ["v4"].AsInt = GetAdTodayCount (eventExtType);
			eventJson ["v5"].AsInt = (isLastAdFailed ? 1 : 0);
			eventJson ["v6"] = GetItems ();
			TrackEvent (eventJson);
		}


		// v1 adProvider
		// v2 adTag
		// v3 total_count
		// v4 today_count
		// v5 isLastAdFailed
		public static void TrackeventAdClick(string adType, string adProvider, string adTag, bool isLastAdFailed = false)
		{
			// Same naming and counting scheme as TrackeventAdView, with counters kept under the
			// ad_click names.
			JSONNode eventJson = JSONNode.Parse ("{}");
			string subType = TrackeventGetAdData ("ad_type", adType);
			string subProvider = TrackeventGetAdData ("ad_provider", adProvider);
			eventJson ["event_name"] = (subType == null ? "ad_click" : string.Format("ad_click_{0}", subType));
			string eventExtType = eventJson ["event_name"].Value;
			AddAdCount (eventExtType);
			eventJson ["v1"] = (subProvider == null ? (adProvider == null ? string.Empty : adProvider) : subProvider);
			eventJson ["v2"] = (adTag == null ? string.Empty : adTag);
			eventJson ["v3"].AsInt = GetAdCount (eventExtType);
			eventJson ["v4"].AsInt = GetAdTodayCount (eventExtType);
			eventJson ["v5"].AsInt = (isLastAdFailed ? 1 : 0);
			TrackEvent (eventJson);
		}


		// v1 adProvider
		// v2 adTag
		// v3 total_count
		// v4 today_count
		// v5 isLastAdFailed
		// v6 rewardArrived
		public static void TrackeventAdClose(string adType, string adProvider, string adTag, bool rewardArrived, bool isLastAdFailed)
		{
			// Same scheme again for ad_close names, adding v6 as 1 when the reward arrived.
			JSONNode eventJson = JSONNode.Parse ("{}");
			string subType = TrackeventGetAdData ("ad_type", adType);
			string subProvider = TrackeventGetAdData ("ad_provider", adProvider);
			eventJson ["event_name"] = (subType == null ? "ad_close" : string.Format("ad_close_{0}", subType));
			string eventExtType = eventJson ["event_name"].Value;
			AddAdCount (eventExtType);
			eventJson ["v1"] = (subProvider == null ? (adProvider == null ? string.Empty : adProvider) : subProvider);
			eventJson ["v2"] = (adTag == null ? string.Empty : adTag);
			eventJson ["v3"].AsInt = GetAdCount (eventExtType);
			eventJson ["v4"].AsInt = GetAdTodayCount (eventExtType);
			eventJson ["v5"].AsInt = (isLastAdFailed ? 1 : 0);
			eventJson ["v6"].AsInt = (rewardArrived ? 1 : 0);
			TrackEvent (eventJson);
		}

		// v1 adsSort
		public static void TrackeventAdMiss(string adType, string adsSort)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			string subType = TrackeventGetAdData ("ad_type", adType);
			// Always adds a suffix: the short code when the type matches, else the raw adType; a
			// null adType leaves the name as "ad_miss_".
			eventJson ["event_name"] = string.Format("ad_miss_{0}", (subType == null ? adType : subType));
			eventJson ["v1"] = (adsSort == null ? string.Empty : adsSort);
			TrackEvent (eventJson);
		}

		// v1 debugType : init=初始化成功 empty=无数据 retry=重试
		// v2 adProvider
		// v3 subAdTag
		public static void TrackeventAdDebug(string debugType, string adProvider, string adTag)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "ad_debug";
			eventJson ["v1"] = (debugType == null ? string.Empty : debugType);
			eventJson ["v2"] = (adProvider == null ? string.Empty : adProvider);
			eventJson ["v3"] = (adTag == null ? string.Empty : adTag);
			TrackEvent (eventJson);
		}

		// v1 debugType
		// vt debugContent
		public static void TrackeventGameDebug(string debugType, string debugContent)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "game_debug";
			eventJson ["v1"] = (debugType == null ? string.Empty : debugType);
			eventJson ["vt"] = (debugContent == null ? string.Empty : debugContent);
			TrackEvent (eventJson);
		}

		// adKey很随意，优先匹配最前面出现的结果
		public static string TrackeventGetAdData(string adKey, string adName)
		{
			// Returns null for null inputs or when the lookup table is missing; reads paramsJson
			// without a null check, so it needs Init first.
			if (adKey == null || adName == null) {
				return null;
			}
			if (paramsJson ["ad"] [adKey] == null) {
				return null;
			}
			JSONNode adMap = paramsJson ["ad"] [adKey];
			string nameLowerCase = adName.ToLower ();
			// Matching is case-insensitive substring search, and the first key in the table's
			// order that occurs in the name wins: "Chartboost_Interstitial" contains "chartboost"
			// and maps to "cb".
			foreach (string key in adMap.Keys) {
				string subLowerCase = key.ToLower ();
				if (nameLowerCase.Contains(subLowerCase)) {
					return adMap [key].Value;
				}
			}
			return null;
		}

		// v1 event_from
		// v2 type		insufficient or home
		public static void TrackeventShopView(string type = "")
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "shop_view";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (type == null ? string.Empty : type);
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 btnName	Watch | Buy | RestorePurchase
		public static void TrackeventShopClick(string btnName)
		{
			// A null button name sends nothing at all.
			if (btnName == null) {
				return;
			}
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "shop_click";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 type : menu / tutorial1 / tutorial2
		// v2 btnName
		public static void TrackeventTutorialView(string type, string btnName)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "tour";
			eventJson ["v1"] = (type == null ? string.Empty : type);
			eventJson ["v2"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventMoreClick()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "more_click";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventMoreShow()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "more_show";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventRateView()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rate_view";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 btnName	Maybe Later | Rate It
		public static void TrackeventRateClick(string btnName)
		{
			// As with the shop, a null button name suppresses the event.
			if (btnName == null) {
				return;
			}
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rate_click";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 starCount
		// v3 rateBCount
		// v4 btnName
		public static void TrackeventRateStar(int starCount, int rateBCount, string btnName)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rate_star";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"].AsInt = starCount;
			eventJson ["v3"].AsInt = rateBCount;
			eventJson ["v4"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 dialogName
		// v3 btnName
		public static void TrackeventRateStar2(string dialogName, string btnName)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rate_star2";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (dialogName == null ? string.Empty : dialogName);
			eventJson ["v3"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventQuestionnaireBegin()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "qu_begin";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 completed
		// v3 closeBtn: Done | Later
		// v4 answerCount
		public static void TrackeventQuestionnaireEnd(string closeBtn, int answerCount, int isAllCompleted)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "qu_complete";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"].AsInt = isAllCompleted;
			eventJson ["v3"] = closeBtn;
			eventJson ["v4"].AsInt = answerCount;
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 question_index
		// v3 answer_index
		public static void TrackeventQuestionnaireItem(int questionIndex, int answerIndex)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "qu_item";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"].AsInt = questionIndex;
			eventJson ["v3"].AsInt = answerIndex;
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventTaskView()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "task_show";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		// v2 btnName
		public static void TrackeventTaskClick(string btnName)
		{
			// Null button names are dropped before any event is built.
			if (btnName == null) {
				return;
			}
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "task_click";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (btnName == null ? string.Empty : btnName);
			TrackEvent (eventJson);
		}

		public static void TrackeventFbConnBegin()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_conn_begin";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 fb_conn: 0|1
		// v2 fb_id
		// v3 fb_friends_num
		public static void TrackeventFbConnEnd(int fbConn, string fbId = "", int fbFriendsNum = 0)
		{
			// A failed connection sends empty strings for v2 and v3, while a success sends the id
			// and a numeric friend count. EventDoFBConnectEnd runs before TrackEvent, so a stored
			// fid is already in this upload's base params.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_conn_end";
			if (fbConn == 0) {
				eventJson ["v1"].AsInt = fbConn;
				eventJson ["v2"] = string.Empty;
				eventJson ["v3"] = string.Empty; // 注意：不能为数值，赋值空串
			} else {
				eventJson ["v1"].AsInt = fbConn;
				eventJson ["v2"] = (fbId == null ? string.Empty : fbId);
				eventJson ["v3"].AsInt = fbFriendsNum;
			}
			EventDoFBConnectEnd (eventJson);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Convenience wrappers that fix fbConn to 0 or 1.
		/// </summary>
		public static void TrackeventFbConnEndFail()
		{
			TrackeventFbConnEnd (0, string.Empty, 0);
		}

		public static void TrackeventFbConnEndSucc(string fbId, int fbFriendsNum)
		{
			TrackeventFbConnEnd (1, fbId, fbFriendsNum);
		}

		// v1 event_from
		public static void TrackeventFbLike()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_like";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// v1 event_from
		public static void TrackeventFbShare()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_share";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventFbAsk()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_ask";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventFbSend()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_send";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventFbInvite()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_invite";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventFbDisconnect()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "fb_disconnect";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		// 挑战赛号创建
		public static void TrackeventPuzzleCreate(string puzzleId, int result, string puzzleInfo)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "puzzle_create";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (puzzleId == null ? string.Empty : puzzleId);
			eventJson ["v3"].AsInt = result;
			eventJson ["v4"] = (puzzleInfo == null ? string.Empty : puzzleInfo);
			TrackEvent (eventJson);
		}

		// 挑战赛玩家获取
		public static void TrackeventPuzzleFetch(string puzzleId, int result, string puzzleInfo)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "puzzle_fetch";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (puzzleId == null ? string.Empty : puzzleId);
			eventJson ["v3"].AsInt = result;
			eventJson ["v4"] = (puzzleInfo == null ? string.Empty : puzzleInfo);
			TrackEvent (eventJson);
		}

		// 挑战赛结果
		public static void TrackeventPuzzleEnd(string puzzleId, int result)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "puzzle_end";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (puzzleId == null ? string.Empty : puzzleId);
			eventJson ["v3"].AsInt = result;
			TrackEvent (eventJson);
		}

		// 兑换码
		public static void TrackeventRedeem(string redeemId, int result)
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "redeem";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			eventJson ["v2"] = (redeemId == null ? string.Empty : redeemId);
			eventJson ["v3"].AsInt = result;
			TrackEvent (eventJson);
		}

		public static void TrackeventSupportView()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "support_view";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventSupportClose()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "support_close";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventMarkTestDevice()
		{
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "mark_test";
			eventJson ["v1"] = GetItems ();
			eventJson ["v2"].AsInt = GetCoins ();
			eventJson ["v3"].AsInt = 0;
			eventJson ["v4"].AsInt = GetTodayOpenTimes ();
			TrackEvent (eventJson);
		}

		// 溢出动作标记（软件回调未上报过的事件，使用溢出上报）
		public static void TrackeventOverflow(int overflowCount)
		{
			// Carries only the overflow count the caller passes in.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "overflow";
			eventJson ["v1"].AsInt = overflowCount;
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Set by InitSysParams to "install", "update" or an empty string, and read by BindSysEvent
		/// to decide which install event to send.
		/// </summary>
		static string appInstallInfo = string.Empty;

		// :以下是Adjust专用自定义归因
		// v1 event_from
		// v2 adid
		// v3 network_and_creative
		// v4 adgroup
		// v5 campaign
		// v6 clickLabel
		// v7 trackerName
		// v8 trackerToken
		public static void TrackeventAdjust(string eventFrom, string adid = "", string networkAndCreative = "", string adgroup = "", string campaign = "", string clickLabel = "", string trackerName = "", string trackerToken = "") {
			// Skips sending when eventFrom equals the stored adjust_type, so repeated reports of
			// the same origin send once. The stored value also fills the "sc" base parameter and
			// is saved with the next WriteParamsInfo.
			if (paramsJson["adjust_type"] != null && paramsJson["adjust_type"].Value == eventFrom) {
				return;
			}
			eventFrom = eventFrom == null ? string.Empty : eventFrom;
			paramsJson["adjust_type"] = eventFrom;
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "adjust";
			eventJson ["v1"] = eventFrom;
			eventJson ["v2"] = (adid == null ? string.Empty : adid);
			eventJson ["v3"] = (networkAndCreative == null ? string.Empty : networkAndCreative);
			eventJson ["v4"] = (adgroup == null ? string.Empty : adgroup);
			eventJson ["v5"] = (campaign == null ? string.Empty : campaign);
			eventJson ["v6"] = (clickLabel == null ? string.Empty : clickLabel);
			eventJson ["v7"] = (trackerName == null ? string.Empty : trackerName);
			eventJson ["v8"] = (trackerToken == null ? string.Empty : trackerToken);
			TrackEvent (eventJson);
		}

		// 同步数据上报开始
		// v1 syncTag
		// v2 syncData
		public static void TrackeventSyncUpBegin(string syncTag, string syncData) {
			// Sync events pass their tags and payload strings through, replacing nulls with empty
			// strings.
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "sync_up_begin";
			eventJson ["v1"] = (syncTag == null ? string.Empty : syncTag);
			eventJson ["v2"] = (syncData == null ? string.Empty : syncData);
			TrackEvent (eventJson);
		}

		// 同步数据上报结束
		// v1 syncTag
		// v2 syncData
		// v3 success
		public static void TrackeventSyncUpEnd(string syncTag, string syncData, int success) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "sync_up_end";
			eventJson ["v1"] = (syncTag == null ? string.Empty : syncTag);
			eventJson ["v2"] = (syncData == null ? string.Empty : syncData);
			eventJson ["v3"].AsInt = success;
			TrackEvent (eventJson);
		}

		// v1 syncTag
		public static void TrackeventSyncDownBegin(string syncTag) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "sync_down_begin";
			eventJson ["v1"] = (syncTag == null ? string.Empty : syncTag);
			TrackEvent (eventJson);
		}

		// v1 syncTag
		// v2 syncData
		// v3 success
		// v4 localData
		// v5 overrideData
		public static void TrackeventSyncDownEnd(string syncTag, string syncData, int success, string localData, int overrideData) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "sync_down_end";
			eventJson ["v1"] = (syncTag == null ? string.Empty : syncTag);
			eventJson ["v2"] = (syncData == null ? string.Empty : syncData);
			eventJson ["v3"].AsInt = success;
			eventJson ["v4"] = (localData == null ? string.Empty : localData);
			eventJson ["v5"].AsInt = overrideData;
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Sent from EventDoLevelBegin when the player first reaches the checked level on the local
		/// install day; v1 is total active play time.
		/// </summary>
		public static void TrackeventEngagedLocalDay0() {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "engaged_ld0";
			eventJson ["v1"].AsInt = GetCurrentPlaySeconds ();
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Counterpart sent when that level is reached within 24 hours of install_seconds.
		/// </summary>
		public static void TrackeventEngagedTillHour24() {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "engaged_th24";
			eventJson ["v1"].AsInt = GetCurrentPlaySeconds ();
			TrackEvent (eventJson);
		}

		public static void TrackeventDictionaryClick() {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "dict_click";
			eventJson ["v1"] = TrackeventGetEventFrom ();
			TrackEvent (eventJson);
		}

		public static void TrackeventDictionaryQuery(string word) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "dict_query";
			eventJson ["v1"] = (word == null ? string.Empty : word);
			TrackEvent (eventJson);
		}

		public static void TrackeventCollectItem(string itemName, int collectionOrder) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "collect_item";
			eventJson ["v1"] = (itemName == null ? string.Empty : itemName);
			eventJson ["v2"].AsInt = collectionOrder;
			TrackEvent (eventJson);
		}

		/// <summary>
		/// The view is counted before v3 is read, so the first view of a type reports 1; a null or
		/// empty type is not counted and also reports 1.
		/// </summary>
		public static void TrackeventPopupView(string viewType) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "popup_view";
			eventJson ["v1"] = (viewType == null ? string.Empty : viewType);
			eventJson ["v2"] = TrackeventGetEventFrom ();
			AddPopupView (viewType);
			eventJson ["v3"].AsInt = GetPopupViewCount (viewType);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Reuses the ad counters keyed by the event name, giving total and daily counts for reward
		/// button clicks.
		/// </summary>
		public static void TrackeventRewardBtnClick(string viewName) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rv_btn_click";
			eventJson ["v1"] = (viewName == null ? string.Empty : viewName);
			eventJson ["v2"] = GetItems ();
			AddAdCount (eventJson ["event_name"].Value);
			eventJson ["v3"].AsInt = GetAdCount (eventJson ["event_name"].Value);
			eventJson ["v4"].AsInt = GetAdTodayCount (eventJson ["event_name"].Value);
			TrackEvent (eventJson);
		}

		public static void TrackeventRewardBtnShow(string viewName) {
			JSONNode eventJson = JSONNode.Parse ("{}");
			eventJson ["event_name"] = "rv_btn_show";
			eventJson ["v1"] = (viewName == null ? string.Empty : viewName);
			eventJson ["v2"] = GetItems ();
			AddAdCount (eventJson ["event_name"].Value);
			eventJson ["v3"].AsInt = GetAdCount (eventJson ["event_name"].Value);
			eventJson ["v4"].AsInt = GetAdTodayCount (eventJson ["event_name"].Value);
			TrackEvent (eventJson);
		}

		/// <summary>
		/// Runs once per process. Order matters: the loaded file or a default seed comes first,
		/// caller info is merged over it, InitSysParams and InitAdParams then overwrite device and
		/// ad fields, and BindSysEvent sends events last, when all fields exist.
		/// </summary>
		public static void Init(JSONNode infoParams)
		{
			if (initialized) {
				return;
			}

			AY_GTA_Uploader.Init ();
			InitTrackeventDescTable ();
			InitTrackEventExtension ();

			JSONNode oldParams = ReadParamsInfo();
			if (oldParams == null || oldParams.Count == 0) {
				// Seed for a missing or empty file; it uses unquoted keys and values, which
				// SimpleJSON's parser reads as plain tokens.
				JSONNode setParams = JSONNode.Parse ("{ max_level : 1, cur_level : 1, coins : 0, items : {} }");
				SetInfo (setParams, false);
			} else {
				SetInfo (oldParams, false);
			}
			SetInfo (infoParams, false);
			InitSysParams ();
			InitAdParams ();

			BindSysEvent();
			initialized = true;
		}

		/// <summary>
		/// -1 marks that GetCurrPlaySeconds has not run yet; GetTodayPlaySeconds uses this to
		/// decide whether to include the live session.
		/// </summary>
		static int currPlaySeconds = -1;

		public static void TrackEvent(JSONNode eventJson)
		{
			// Per-install event sequence number, 1 for the first event; it is not saved here, only
			// with the next WriteParamsInfo.
			paramsJson ["en"].AsInt = (paramsJson ["en"] == null ? 1 : paramsJson ["en"].AsInt + 1);

			JSONNode rtParams = JSONNode.Parse ("{}");
			rtParams ["v"] = paramsJson ["app_ver"].Value;
			rtParams ["t"].AsInt = GetUtcDtSec ();
			rtParams ["c"].AsInt = TrackeventGetCurLevel ();
			rtParams ["m"].AsInt = TrackeventGetMaxLevel ();
			rtParams ["o"].AsInt = GetOpenCount ();
			rtParams ["p"].AsInt = GetCurrentPlaySeconds ();
			rtParams ["isc"].AsInt = GetIapNum ();
			rtParams ["en"].AsInt = paramsJson ["en"].AsInt;

			// Event fields are copied as strings after the runtime fields, with event_name renamed
			// to "e"; integer fields therefore reach the uploader as their text.
			foreach (string key in eventJson.Keys) {
				if (key == "event_name") {
					rtParams ["e"] = eventJson [key].Value;
				} else {
					rtParams [key] = eventJson [key].Value;
				}
			}

			// The signature must be added last because GetEventSign reads every field already in
			// rtParams.
			rtParams ["s"] = GetEventSign (rtParams);
			AY_GTA_Uploader.UploadEvent (GetBaseParams (), rtParams);

			TrackEventExtension (eventJson);
		}

		/// <summary>
		/// Concatenates aid, did and st from the base params, then every runtime value in insertion
		/// order, and returns the MD5 of the result; adding or reordering fields in TrackEvent
		/// changes the signed text.
		/// </summary>
		static string GetEventSign(JSONNode rtParams) {
			string signString = string.Empty;
			JSONNode baseParams = GetBaseParams();
			if (baseParams ["aid"] != null) {
				signString += baseParams ["aid"].Value;
			}
			if (baseParams ["did"] != null) {
				signString += baseParams ["did"].Value;
			}
			if (baseParams ["st"] != null) {
				signString += baseParams ["st"].Value;
			}
			foreach (JSONNode node in rtParams.Childs) {
				signString += node.Value;
			}
			return AY_Utils.Md5Sum (signString);
		}

		static string GetModel() {
			return GetStringFromParams ("model");
		}

		static string GetSysVer() {
			return GetStringFromParams ("sys_ver");
		}

		static string GetLastVer() {
			return GetStringFromParams ("app_last_ver");
		}

		/// <summary>
		/// Missing keys return an empty string instead of null.
		/// </summary>
		static string GetStringFromParams(string key) {
			if (paramsJson [key] != null) {
				return paramsJson [key].Value;
			} else {
				return string.Empty;
			}
		}

		/// <summary>
		/// Called at level begin: clears the used-item tally unless ReserveUseItems was called, and
		/// consumes the reservation either way.
		/// </summary>
		static void RmvUseItems()
		{
			if (!reserveUseItems) {
				useItems = JSONNode.Parse ("{}");
			}
			reserveUseItems = false;
		}

		/// <summary>
		/// Adds to an existing entry, so two uses of 1 and 2 of the same item store 3.
		/// </summary>
		static void AddUseItems(string itemId, int itemNum = 1)
		{
			if (useItems == null) {
				useItems = JSONNode.Parse ("{}");
			}
			if (useItems [itemId] == null) {
				useItems [itemId].AsInt = itemNum;
			} else {
				useItems [itemId].AsInt = useItems [itemId].AsInt + itemNum;
			}
		}

		/// <summary>
		/// Creates the levelid_N object on first access and returns the live node, so writes
		/// through it update paramsJson directly.
		/// </summary>
		static JSONNode GetEventLevelInfo(int levelId)
		{
			string levelKey = GetLevelKey (levelId);
			if (paramsJson [levelKey] == null) {
				paramsJson [levelKey] = JSONNode.Parse ("{}");
			}
			return paramsJson [levelKey];
		}

		static string GetLevelKey(int levelId)
		{
			return string.Format ("levelid_{0}", levelId);
		}

		/// <summary>
		/// Keeps the current used-item tally through the next level begin.
		/// </summary>
		public static void ReserveUseItems()
		{
			reserveUseItems = true;
		}

		/// <summary>
		/// Formats the tally as "id.count" pairs joined by commas, for example "hint.2,bomb.1";
		/// returns an empty string when there is no tally.
		/// </summary>
		public static string GetItemsUsed()
		{
			if (useItems == null) {
				return string.Empty;
			}
			string items = string.Empty;
			foreach (string itemId in useItems.Keys) {
				if (items != string.Empty) {
					items += ",";
				}
				items = items + itemId + "." + useItems [itemId].Value;
			}
			return items;
		}

		/// <summary>
		/// Same "id.count" format built from the stored inventory.
		/// </summary>
		public static string GetItems()
		{
			if (paramsJson ["items"] == null) {
				return string.Empty;
			}
			string items = string.Empty;
			foreach (string itemId in paramsJson ["items"].Keys) {
				if (items != string.Empty) {
					items += ",";
				}
				items = items + itemId + "." + paramsJson ["items"] [itemId].Value;
			}
			return items;
		}

		public static int GetCoins()
		{
			if (paramsJson == null || paramsJson ["coins"] == null) {
				return 0;
			}
			return paramsJson ["coins"].AsInt;
		}

		public static int GetLastOpenTime()
		{
			if (paramsJson == null || paramsJson ["last_open_time"] == null) {
				return 0;
			}
			return paramsJson ["last_open_time"].AsInt;
		}

		/// <summary>
		/// Returns seconds since the session start; every call also adds that whole amount to
		/// curr_time_session_total. The session start is reset only through SetCurrPlaySeconds.
		/// </summary>
		public static int GetCurrPlaySeconds()
		{
			currPlaySeconds = 0;
			if (paramsJson ["curr_time_session_start"] != null) {
				currPlaySeconds = GetUtcDtSec () - paramsJson ["curr_time_session_start"].AsInt;
			}
			AddTodayPlaySecond (currPlaySeconds);
			return currPlaySeconds;
		}

		/// <summary>
		/// Before the first GetCurrPlaySeconds call it adds the live session to the stored total;
		/// afterwards it returns the stored total alone.
		/// </summary>
		public static int GetTodayPlaySeconds()
		{
			if (currPlaySeconds == -1 && paramsJson ["curr_time_session_start"] != null) {
				return paramsJson ["curr_time_session_total"].AsInt + GetUtcDtSec () - paramsJson ["curr_time_session_start"].AsInt;
			}
			if (paramsJson ["curr_time_session_total"] != null) {
				return paramsJson ["curr_time_session_total"].AsInt;
			}
			return 0;
		}

		/// <summary>
		/// "zzz" yields an offset such as "-08:00", and removing the colon gives "-0800".
		/// </summary>
		public static string GetTimezone()
		{
			// 2012-02-23 04:31:18 -0800
			return System.DateTime.Now.ToString ("zzz").Replace (":", string.Empty);
		}

		/// <summary>
		/// Splits an offset like "+05:30" into 5 and 30 and returns 5.5; for "-03:30" the minutes
		/// are subtracted, giving -3.5.
		/// </summary>
		public static float GetTimezoneFloat() {
			// 2012-02-23 04:31:18 -0800
			string timezone = System.DateTime.Now.ToString ("zzz");
			string[] parts = timezone.Split (':');
			float timezoneFloat = 0;
			if (parts.Length >= 2) {
				int hour = 0;
				Int32.TryParse (parts [0], out hour);
				int min = 0;
				Int32.TryParse (parts [1], out min);
				timezoneFloat = (hour >= 0) ? hour + min / 60f : hour - min / 60f;
			}
			return timezoneFloat;
		}

		/// <summary>
		/// Merges key by key: entries under "items" are merged item by item so other stored items
		/// survive, while other keys replace the stored value. A null infoParams does nothing, and
		/// the file is written only when saveNow is true.
		/// </summary>
		public static void SetInfo(JSONNode infoParams, bool saveNow = false)
		{
			if (infoParams != null) {
				if (paramsJson == null) {
					paramsJson = JSONNode.Parse ("{}");
				}

				// 可以有items的key和value，但value必须为合法值不能上报为null
				foreach (string key in infoParams.Keys) {
					if (key == "items") {
						foreach (string itemKey in infoParams[key].Keys) {
							if (infoParams [key] [itemKey] != null) {
								paramsJson [key] [itemKey] = infoParams [key] [itemKey];
							}
						}
					} else if (infoParams [key] != null && infoParams [key].Value != null) {
						paramsJson [key] = infoParams [key];
					}
				}

				if (saveNow) {
					WriteParamsInfo ();
				}
			}
		}

		/// <summary>
		/// Builds the base params plus version, levels (defaulting to 1), open count, play seconds
		/// and event origin, serializes to JSON, encodes UTF-8 and returns Base64.
		/// </summary>
		public static string GetBase64Params() {
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}

			JSONNode rtParams = GetBaseParams ();
			if (paramsJson ["app_ver"] != null) {
				rtParams ["v"] = paramsJson ["app_ver"];
			} else {
				rtParams ["v"] = string.Empty;
			}
			if (paramsJson ["cur_level"] != null) {
				rtParams ["c"].AsInt = paramsJson ["cur_level"].AsInt;
			} else {
				rtParams ["c"].AsInt = 1;
			}
			if (paramsJson ["max_level"] != null) {
				rtParams ["m"].AsInt = paramsJson ["max_level"].AsInt;
			} else {
				rtParams ["m"].AsInt = 1;
			}
			rtParams ["o"].AsInt = GetOpenCount ();
			rtParams ["p"].AsInt = GetCurrentPlaySeconds ();
			rtParams ["in"] = TrackeventGetEventFrom ();

			byte[] byteParams = System.Text.Encoding.UTF8.GetBytes (rtParams.ToString ());
			string base64Params = System.Convert.ToBase64String (byteParams);
			return base64Params;
		}

		/// <summary>
		/// Same encoding as GetBase64Params with added device, purchase count and total, inventory
		/// and coin fields.
		/// </summary>
		public static string GetBase64ParamsForSupport() {
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}

			JSONNode rtParams = GetBaseParams ();
			if (paramsJson ["app_ver"] != null) {
				rtParams ["v"] = paramsJson ["app_ver"];
			} else {
				rtParams ["v"] = string.Empty;
			}
			if (paramsJson ["cur_level"] != null) {
				rtParams ["c"].AsInt = paramsJson ["cur_level"].AsInt;
			} else {
				rtParams ["c"].AsInt = 1;
			}
			if (paramsJson ["max_level"] != null) {
				rtParams ["m"].AsInt = paramsJson ["max_level"].AsInt;
			} else {
				rtParams ["m"].AsInt = 1;
			}
			rtParams ["o"].AsInt = GetOpenCount ();
			rtParams ["p"].AsInt = GetCurrentPlaySeconds ();
			rtParams ["in"] = TrackeventGetEventFrom ();
			rtParams ["dv"] = SystemInfo.operatingSystem;
			rtParams ["dm"] = SystemInfo.deviceModel;
			rtParams ["dc"].AsInt = AY_Utils.GetDeviceType ();
			rtParams ["isc"].AsInt = GetIapNum ();
			rtParams ["ist"].AsDouble = GetIapTotal ();
			rtParams ["im"] = GetItems ();
			rtParams ["cn"].AsInt = GetCoins ();
			byte[] byteParams = System.Text.Encoding.UTF8.GetBytes (rtParams.ToString ());
			string base64Params = System.Convert.ToBase64String (byteParams);
			return base64Params;
		}

		static void SetIapNum(int num) {
			paramsJson ["iap_num"].AsInt = num;
		}

		/// <summary>
		/// Creates iap_num as 0 on first read.
		/// </summary>
		static int GetIapNum() {
			if (paramsJson ["iap_num"] == null) {
				SetIapNum (0);
			}
			return paramsJson ["iap_num"].AsInt;
		}

		static void IncIapNum() {
			int num = GetIapNum ();
			SetIapNum (num + 1);
		}

		static float GetIapTotal() {
			if (paramsJson ["iap_total"] == null) {
				paramsJson ["iap_total"].AsFloat = 0;
			}
			return paramsJson ["iap_total"].AsFloat;
		}

		/// <summary>
		/// Adds a price to the running purchase total, for example 1.99 + 4.99 = 6.98.
		/// </summary>
		static void IncIapTotal(float iapPrice) {
			paramsJson ["iap_total"].AsFloat = GetIapTotal () + iapPrice;
		}

		/// <summary>
		/// Null or empty types are ignored; otherwise the nested counter is created at 0 and
		/// incremented.
		/// </summary>
		static void AddPopupView(string viewType) {
			if (string.IsNullOrEmpty (viewType)) {
				return;
			}

			if (paramsJson ["popup_view"] == null) {
				paramsJson ["popup_view"] = JSONNode.Parse("{}");
			}

			if (paramsJson ["popup_view"] [viewType] == null) {
				paramsJson ["popup_view"] [viewType].AsInt = 0;
			}

			paramsJson ["popup_view"] [viewType].AsInt++;
		}

		static int GetPopupViewCount(string viewType) {
			if (string.IsNullOrEmpty (viewType)) {
				return 1;
			}

			if (paramsJson ["popup_view"] [viewType] != null) {
				return paramsJson ["popup_view"] [viewType].AsInt;
			}
			return 1;
		}

		/// <summary>
		/// Total count rises on every call; the daily count grows only while the stored date equals
		/// today's UTC date and restarts at 1 otherwise. The date is saved with ToShortDateString
		/// and read back with DateTime.Parse, both in the current culture.
		/// </summary>
		static void AddAdCount(string type) {
			if (string.IsNullOrEmpty (type)) {
				return;
			}

			if (paramsJson ["ad_info"] [type] == null) {
				paramsJson ["ad_info"] [type] = JSONNode.Parse("{}");
			}

			if (paramsJson ["ad_info"] [type] ["total_count"] == null) {
				paramsJson ["ad_info"] [type] ["total_count"].AsInt = 0;
			}

			paramsJson ["ad_info"] [type] ["total_count"].AsInt++;

			if (paramsJson ["ad_info"] [type] ["last_add_date"] != null) {
				if ((DateTime.UtcNow.Date - DateTime.Parse (paramsJson ["ad_info"] [type] ["last_add_date"])).TotalDays == 0) {
					paramsJson ["ad_info"] [type] ["today_count"].AsInt++;
				} else {
					paramsJson ["ad_info"] [type] ["last_add_date"] = DateTime.UtcNow.ToShortDateString ();
					paramsJson ["ad_info"] [type] ["today_count"].AsInt = 1;
				}
			} else {
				paramsJson ["ad_info"] [type] ["last_add_date"] = DateTime.UtcNow.ToShortDateString ();
				paramsJson ["ad_info"] [type] ["today_count"].AsInt = 1;
			}
		}

		/// <summary>
		/// Both readers return 1 for an empty type or a missing counter.
		/// </summary>
		static int GetAdCount(string type) {
			if (string.IsNullOrEmpty (type)) {
				return 1;
			}

			if (paramsJson ["ad_info"] [type] ["total_count"] != null) {
				return paramsJson ["ad_info"] [type] ["total_count"].AsInt;
			}
			return 1;
		}

		static int GetAdTodayCount(string type) {
			if (string.IsNullOrEmpty (type)) {
				return 1;
			}

			if (paramsJson ["ad_info"] [type] ["today_count"] != null) {
				return paramsJson ["ad_info"] [type] ["today_count"].AsInt;
			}
			return 1;
		}

		/// <summary>
		/// Same total and daily scheme as AddAdCount, kept under event_info.
		/// </summary>
		static void AddEventCount(string eventName) {
			if (string.IsNullOrEmpty (eventName)) {
				return;
			}

			if (paramsJson ["event_info"] [eventName] == null) {
				paramsJson ["event_info"] [eventName] = JSONNode.Parse("{}");
			}

			if (paramsJson ["event_info"] [eventName] ["total_count"] == null) {
				paramsJson ["event_info"] [eventName] ["total_count"].AsInt = 0;
			}

			paramsJson ["event_info"] [eventName] ["total_count"].AsInt++;

			if (paramsJson ["event_info"] [eventName] ["last_add_date"] != null) {
				if ((DateTime.UtcNow.Date - DateTime.Parse (paramsJson ["event_info"] [eventName] ["last_add_date"])).TotalDays == 0) {
					paramsJson ["event_info"] [eventName] ["today_count"].AsInt++;
				} else {
					paramsJson ["event_info"] [eventName] ["last_add_date"] = DateTime.UtcNow.ToShortDateString ();
					paramsJson ["event_info"] [eventName] ["today_count"].AsInt = 1;
				}
			} else {
				paramsJson ["event_info"] [eventName] ["last_add_date"] = DateTime.UtcNow.ToShortDateString ();
				paramsJson ["event_info"] [eventName] ["today_count"].AsInt = 1;
			}
		}

		/// <summary>
		/// Returns 1 when the event or counter is missing.
		/// </summary>
		static int GetEventCount(string eventName) {
			if (string.IsNullOrEmpty (eventName)) {
				return 1;
			}

			if (paramsJson ["event_info"] [eventName] ["total_count"] != null) {
				return paramsJson ["event_info"] [eventName] ["total_count"].AsInt;
			}
			return 1;
		}

		static int GetEventTodayCount(string eventName) {
			if (string.IsNullOrEmpty (eventName)) {
				return 1;
			}

			if (paramsJson ["event_info"] [eventName] ["today_count"] != null) {
				return paramsJson ["event_info"] [eventName] ["today_count"].AsInt;
			}
			return 1;
		}

		/// <summary>
		/// Increments the level's play count, resets the used-item tally, starts the level timer
		/// and saves. The engaged events fire at most once, guarded by engaged_sent, when the
		/// current level is 41.
		/// </summary>
		static void EventDoLevelBegin(JSONNode eventJson = null)
		{
			string levelKey = GetLevelKey (TrackeventGetCurLevel ());
			JSONNode levelInfo = GetEventLevelInfo (TrackeventGetCurLevel ());
			if (levelInfo ["num_played"] == null) {
				paramsJson [levelKey] ["num_played"].AsInt = 1;
			} else {
				paramsJson [levelKey] ["num_played"].AsInt = paramsJson [levelKey] ["num_played"].AsInt + 1;
			}
			RmvUseItems ();

			currentLevelInfo = JSONNode.Parse ("{}");
			currentLevelInfo ["level_id"].AsInt = TrackeventGetCurLevel ();
			currentLevelInfo ["level_begin_time"].AsInt = AY_Utils.GetUtcDtSec();

			// tip: engagedXXX should be rarer，report only once.
			if (TrackeventGetCurLevel () == 41 && paramsJson ["engaged_sent"] == null) {
				paramsJson ["engaged_sent"].AsInt = 1;
				// Compares today's local date with the stored install date; a difference of 0 days
				// means the level was reached on the install day.
				if ((System.DateTime.Now.Date - System.DateTime.Parse (paramsJson ["install_local_date"].Value)).TotalDays == 0) {
					TrackeventEngagedLocalDay0 ();
				}
				if (AY_Utils.GetUtcDtSec() - paramsJson ["install_seconds"].AsInt <= 24 * 3600) {
					TrackeventEngagedTillHour24 ();
				}
			}

			WriteParamsInfo();
		}

		/// <summary>
		/// Adds one success to the current level's record.
		/// </summary>
		static void EventDoLevelEndSucc(JSONNode eventJson = null)
		{
			string levelKey = GetLevelKey (TrackeventGetCurLevel ());
			JSONNode levelInfo = GetEventLevelInfo (TrackeventGetCurLevel ());
			if (levelInfo ["num_succ"] == null) {
				paramsJson [levelKey] ["num_succ"].AsInt = 1;
			} else {
				paramsJson [levelKey] ["num_succ"].AsInt = paramsJson [levelKey] ["num_succ"].AsInt + 1;
			}
		}

		/// <summary>
		/// Adds one failure to the current level's record.
		/// </summary>
		static void EventDoLevelEndFail(JSONNode eventJson = null)
		{
			string levelKey = GetLevelKey (TrackeventGetCurLevel ());
			JSONNode levelInfo = GetEventLevelInfo (TrackeventGetCurLevel ());
			if (levelInfo ["num_fail"] == null) {
				paramsJson [levelKey] ["num_fail"].AsInt = 1;
			} else {
				paramsJson [levelKey] ["num_fail"].AsInt = paramsJson [levelKey] ["num_fail"].AsInt + 1;
			}
		}

		/// <summary>
		/// v1 of 0 counts a failure and 1 a success; other values change no count but still save.
		/// </summary>
		static void EventDoLevelEnd(JSONNode eventJson)
		{
			if (eventJson ["v1"].AsInt == 0) {
				EventDoLevelEndFail (eventJson);
			} else if (eventJson ["v1"].AsInt == 1) {
				EventDoLevelEndSucc (eventJson);
			}

			WriteParamsInfo();
		}

		/// <summary>
		/// Records the use for level_end, then lowers the stored count; for an unseen item it seeds
		/// the count from AY_ItemMgr instead of subtracting.
		/// </summary>
		static void EventDoItemUse(JSONNode eventJson)
		{
			string itemId = eventJson ["v1"].Value;
			int itemUseNum = eventJson ["v2"].AsInt;
			AddUseItems (itemId, itemUseNum);

			if (paramsJson ["items"] [itemId] != null) {
				paramsJson ["items"] [itemId].AsInt = paramsJson ["items"] [itemId].AsInt - itemUseNum;
			} else {
				paramsJson ["items"] [itemId].AsInt = AY_ItemMgr.GetItemCount (itemId);
			}

			WriteParamsInfo();
		}

		/// <summary>
		/// Adds to a known item; an unseen item is seeded from AY_ItemMgr's count instead.
		/// </summary>
		static void EventDoItemGot(JSONNode eventJson)
		{
			string itemId = eventJson ["v1"].Value;
			int itemNum = eventJson ["v2"].AsInt;
			if (paramsJson ["items"] [itemId] != null) {
				paramsJson ["items"] [itemId].AsInt = paramsJson ["items"] [itemId].AsInt + itemNum;
			} else {
				paramsJson ["items"] [itemId].AsInt = AY_ItemMgr.GetItemCount (itemId);
			}

			WriteParamsInfo();
		}

		/// <summary>
		/// Stores the pre-gain total plus the gained amount as the new coin total and saves.
		/// </summary>
		static void EventDoCoinGot(JSONNode eventJson) {
			int coinNum = eventJson ["v2"].AsInt;
			int coins = eventJson ["v1"].AsInt;
			paramsJson ["coins"].AsInt = coins + coinNum;
			WriteParamsInfo();
		}

		static void EventDoIapEnd(JSONNode eventJson)
		{
			// Only result 1 with method flag 1 counts as a purchase; the price text is parsed and
			// left at 0 when it is not a number.
			if (eventJson ["v1"].AsInt == 1 && eventJson ["v6"].AsInt == 1/* purchase */) {
				IncIapNum ();
				if (eventJson ["v3"] != null) {
					float iapPrice = 0;
					float.TryParse (eventJson ["v3"].Value, out iapPrice);
					IncIapTotal (iapPrice);
				}
			}
			WriteParamsInfo ();
		}

		/// <summary>
		/// Keeps two independent daily open counters, one by UTC date and one by local date, each
		/// restarting at 1 when the stored date is not today.
		/// </summary>
		static void AddOpenCount()
		{
			if (paramsJson ["last_open_date"] != null) {
				if ((DateTime.UtcNow.Date - DateTime.Parse (paramsJson ["last_open_date"].Value)).TotalDays == 0) {
					paramsJson ["open_count_today"].AsInt++;
				} else {
					paramsJson ["last_open_date"] = DateTime.UtcNow.ToShortDateString();
					paramsJson ["open_count_today"].AsInt = 1;
				}
			} else {
				paramsJson ["last_open_date"] = DateTime.UtcNow.ToShortDateString();
				paramsJson ["open_count_today"].AsInt = 1;
			}

			if (paramsJson ["local_last_open_date"] != null) {
				if ((DateTime.Now.Date - DateTime.Parse (paramsJson ["local_last_open_date"].Value)).TotalDays == 0) {
					paramsJson ["local_open_count_today"].AsInt++;
				} else {
					paramsJson ["local_last_open_date"] = DateTime.Now.ToShortDateString ();
					paramsJson ["local_open_count_today"].AsInt = 1;
				}
			} else {
				paramsJson ["local_last_open_date"] = DateTime.Now.ToShortDateString ();
				paramsJson ["local_open_count_today"].AsInt = 1;
			}
		}

		/// <summary>
		/// A missing open_count reads as 0, so the first open stores 1; last_open_time becomes now.
		/// </summary>
		static void EventDoOpen(JSONNode eventJson = null)
		{
			paramsJson ["open_count"].AsInt = paramsJson ["open_count"].AsInt + 1;
			paramsJson ["last_open_time"].AsInt = AY_Utils.GetUtcDtSec();
			WriteParamsInfo();
		}

		/// <summary>
		/// Counts close events and saves.
		/// </summary>
		static void EventDoClose(JSONNode eventJson = null)
		{
			if (paramsJson ["close_count"] == null) {
				paramsJson ["close_count"].AsInt = 0;
			}
			paramsJson ["close_count"].AsInt = paramsJson ["close_count"].AsInt + 1;
			WriteParamsInfo();
		}

		static void EventDoFBConnectEnd(JSONNode eventJson = null)
		{
			// Only a successful connection stores the id and saves.
			if (eventJson ["v1"].AsInt == 1) { // connected
				paramsJson ["fid"] = eventJson["v2"].Value;
				WriteParamsInfo();
			}
		}

		/// <summary>
		/// Install time and local install date are set only once, while install_count grows with
		/// every install or update event; nothing is saved here.
		/// </summary>
		static void EventDoInstall(JSONNode eventJson = null)
		{
			if (paramsJson ["install_seconds"] == null) {
				paramsJson ["install_seconds"].AsInt = GetUtcDtSec();
			}
			if (paramsJson ["install_count"] == null) {
				paramsJson ["install_count"].AsInt = 0;
			}
			paramsJson ["install_count"].AsInt = paramsJson ["install_count"].AsInt + 1;
			if (paramsJson ["install_local_date"] == null) {
				paramsJson ["install_local_date"] = System.DateTime.Now.ToShortDateString();
			}
		}

		static void InitAdParams()
		{
			// Substring-to-code tables used by TrackeventGetAdData, rewritten on every Init, so
			// stored copies are replaced; the chained assignment creates "ad" when it is missing.
			paramsJson ["ad"]["ad_provider"] = JSONNode.Parse ("{chartboost : cb, vungle : vg, applovin : al, adcolony : ac, admob : am, sas : sas}");
			paramsJson ["ad"]["ad_type"] = JSONNode.Parse ("{screen : s, banner : b, message : m, reward_video : rv}");
		}

		/// <summary>
		/// Result may be null or empty, which Init treats as first run.
		/// </summary>
		static JSONNode ReadParamsInfo()
		{
			string json = AY_File.ReadFromFile (paramsName);
			return AY_Utils.GetJsonMap (json, true);
		}

		/// <summary>
		/// Rewrites the whole record, so every in-memory change made so far is saved with it.
		/// </summary>
		static void WriteParamsInfo()
		{
			AY_File.WriteToFile (paramsName, paramsJson.ToString(), false);
		}

		static void SetTodayPlaySecond(int todaySeconds) {
			paramsJson ["curr_time_session_total"].AsInt = todaySeconds;
		}

		/// <summary>
		/// Adds to the daily total, for example 600 stored plus a 120-second session gives 720.
		/// </summary>
		static void AddTodayPlaySecond(int playSeconds) {
			int currWhole = GetTodayPlaySeconds () + playSeconds;
			SetTodayPlaySecond(currWhole);
		}

		/// <summary>
		/// Marks the start of the current session used by GetCurrPlaySeconds.
		/// </summary>
		static void SetCurrPlaySeconds(int utcDtSec) {
			paramsJson ["curr_time_session_start"].AsInt = utcDtSec;
		}

		/// <summary>
		/// On pause, time since level_begin_time is added to play_seconds; on resume the start is
		/// moved to now so paused time is excluded. Example: start 100, pause 160 adds 60, resume
		/// at 300 sets the start to 300.
		/// </summary>
		static void SetCurrLevelPlaySeconds(bool pauseStatus)
		{
			if (currentLevelInfo != null && currentLevelInfo ["level_begin_time"] != null) {
				if (pauseStatus) { // application Pause
					if (currentLevelInfo ["play_seconds"] == null) {
						currentLevelInfo ["play_seconds"].AsInt = 0;
					}
					currentLevelInfo ["play_seconds"].AsInt += AY_Utils.GetUtcDtSec () - currentLevelInfo ["level_begin_time"].AsInt;
					currentLevelInfo ["level_begin_time"].AsInt = AY_Utils.GetUtcDtSec ();
				} else { // application Resume
					currentLevelInfo ["level_begin_time"].AsInt = AY_Utils.GetUtcDtSec ();
				}
			}
		}

		/// <summary>
		/// Same pause and resume accounting for total play time, stored in paramsJson so it
		/// survives restarts.
		/// </summary>
		static void SetCurrentPlaySeconds(bool pauseStatus) {
			if (pauseStatus) { // application Pause
				if (paramsJson ["play_seconds"] == null) {
					paramsJson ["play_seconds"].AsInt = 0;
				}
				if (paramsJson ["play_seconds_start"] == null) {
					paramsJson ["play_seconds_start"].AsInt = AY_Utils.GetUtcDtSec ();
				}
				paramsJson ["play_seconds"].AsInt += AY_Utils.GetUtcDtSec () - paramsJson ["play_seconds_start"].AsInt;
				paramsJson ["play_seconds_start"].AsInt = AY_Utils.GetUtcDtSec ();
			} else { // application Resume
				paramsJson ["play_seconds_start"].AsInt = AY_Utils.GetUtcDtSec();
			}
		}

		/// <summary>
		/// Same accounting for the challenge timer, applied only while a challenge is started.
		/// </summary>
		static void SetCurrentChallengePlaySeconds(bool pauseStatus)
		{
			if (currentChallengeInfo != null && currentChallengeInfo ["begin_time"] != null) {
				if (pauseStatus) { // application Pause
					if (currentChallengeInfo ["play_seconds"] == null) {
						currentChallengeInfo ["play_seconds"].AsInt = 0;
					}
					currentChallengeInfo ["play_seconds"].AsInt += AY_Utils.GetUtcDtSec () - currentChallengeInfo ["begin_time"].AsInt;
					currentChallengeInfo ["begin_time"].AsInt = AY_Utils.GetUtcDtSec ();
				} else { // application Resume
					currentChallengeInfo ["begin_time"].AsInt = AY_Utils.GetUtcDtSec ();
				}
			}
		}

		/// <summary>
		/// Elapsed time since begin_time plus paused-over seconds, or 0 when no challenge has
		/// started.
		/// </summary>
		static int GetCurrentChallengePlaySeconds()
		{
			int challengePlaySeconds = 0;
			if (currentChallengeInfo != null) {
				int playSeconds = (currentChallengeInfo ["play_seconds"] != null ? currentChallengeInfo ["play_seconds"].AsInt : 0);
				if (currentChallengeInfo ["play_seconds"] != null) {
					playSeconds = currentChallengeInfo ["play_seconds"].AsInt;
				}
				challengePlaySeconds = AY_Utils.GetUtcDtSec () - currentChallengeInfo ["begin_time"].AsInt + playSeconds;
			}
			return challengePlaySeconds;
		}

		/// <summary>
		/// Total active play time across sessions: stored play_seconds plus time since
		/// play_seconds_start, creating both fields when missing.
		/// </summary>
		static int GetCurrentPlaySeconds() {
			if (paramsJson ["play_seconds"] == null) {
				paramsJson ["play_seconds"].AsInt = 0;
			}
			if (paramsJson ["play_seconds_start"] == null) {
				paramsJson ["play_seconds_start"].AsInt = AY_Utils.GetUtcDtSec ();
			}
			return AY_Utils.GetUtcDtSec () - paramsJson ["play_seconds_start"].AsInt + paramsJson ["play_seconds"].AsInt;
		}

		// return seconds
		public static int GetUtcDtSec() {
			DateTime unixEpoch = DateTime.Parse ("1970-01-01");
			DateTime utcTime = System.DateTime.UtcNow;
			TimeSpan dt = (utcTime - unixEpoch);
			return (int)dt.TotalSeconds;
		}

		static DateTime GetUtcDt()
		{
			return DateTime.UtcNow;
		}

		static string GetUtcDtDate()
		{
			return DateTime.UtcNow.ToString ("yyyy-MM-dd");
		}

		/// <summary>
		/// Returns 1 in the editor or when AY_RalbeVex debug mode is on.
		/// </summary>
		static int GetDeviceIsTest() {
			if (AY_Utils.isEditor () || AY_RalbeVex.GetDebug ()) {
				return 1;
			} else {
				return 0;
			}
		}

		/// <summary>
		/// Built fresh from paramsJson for each call; missing fields get defaults: a space for
		/// adjust_type and model, "0" for device class, 100 for iv and gta_ver, and the current
		/// time for the install time.
		/// </summary>
		static JSONNode GetBaseParams() {
			JSONNode rtParams = JSONNode.Parse ("{}");

			rtParams ["aid"] = paramsJson ["aid"].Value;
			rtParams ["did"] = paramsJson ["did"].Value;
			rtParams ["uuid"] = paramsJson ["uuid"].Value;
			rtParams ["st"] = paramsJson ["st"].Value;
			rtParams ["tt"].AsInt = GetDeviceIsTest();
			rtParams ["it"].AsInt = (paramsJson ["install_seconds"] == null ? GetUtcDtSec() : paramsJson ["install_seconds"].AsInt);
			rtParams ["ct"] = paramsJson["country"].Value;
			rtParams ["sc"] = (paramsJson["adjust_type"] == null ? " " : paramsJson["adjust_type"].Value);
			rtParams ["dml"] = (paramsJson["model"] == null ? " " : paramsJson["model"].Value);
			rtParams ["dcl"] = (paramsJson["device_class"] == null ? "0" : paramsJson["device_class"].Value);
			rtParams ["did2"] = AY_Utils.GetDeviceId2 ();
			rtParams ["fid"] = (paramsJson ["fid"] == null ? string.Empty : paramsJson ["fid"].Value);
			rtParams ["fa"] = (paramsJson ["fa"] == null ? string.Empty : paramsJson ["fa"].Value);
			rtParams ["fc"] = (paramsJson ["fc"] == null ? string.Empty : paramsJson ["fc"].Value);
			rtParams ["fp"] = (paramsJson ["fp"] == null ? string.Empty : paramsJson ["fp"].Value);
			rtParams ["fr"] = (paramsJson ["fr"] == null ? string.Empty : paramsJson ["fr"].Value);
			rtParams ["ft"] = (paramsJson ["ft"] == null ? string.Empty : paramsJson ["ft"].Value);
			rtParams ["tz"].AsFloat = GetTimezoneFloat ();
			rtParams ["iv"].AsInt = (paramsJson ["iv"] == null ? 100 : paramsJson ["iv"].AsInt);
			rtParams ["gv"].AsInt = (paramsJson ["gta_ver"] == null ? 100 : paramsJson ["gta_ver"].AsInt);
			return rtParams;
		}

		static string GetAppInstallInfo() {
			return appInstallInfo;
		}

		/// <summary>
		/// Detects first install versus update by comparing the stored app_ver with the configured
		/// version. Example: stored "1.2" and configured "1.3" set app_last_ver to "1.2", app_ver
		/// to "1.3" and mark "update"; no stored version sets app_last_ver to "0" and marks
		/// "install".
		/// </summary>
		static void InitSysParams()
		{
			if (paramsJson == null) {
				paramsJson = JSONNode.Parse ("{}");
			}

			paramsJson ["country"] = GetLocaleCountry ();
			paramsJson ["v"] = AY_Data.GetString ("appcfg", "ver", string.Empty);
			appInstallInfo = string.Empty;
			if (paramsJson ["app_ver"] == null) {
				paramsJson ["app_last_ver"] = "0";
				paramsJson ["app_ver"] = paramsJson ["v"].Value;
				paramsJson ["iv"].AsInt = AY_Data.GetInt ("appcfg", "ver", 0);
				appInstallInfo = "install";
			} else if (paramsJson ["app_ver"].Value != paramsJson ["v"].Value) {
				paramsJson ["app_last_ver"] = paramsJson ["app_ver"].Value;
				paramsJson ["app_ver"] = paramsJson ["v"].Value;
				appInstallInfo = "update";
			}

			if (paramsJson ["gta_ver"] == null) {
				paramsJson ["gta_ver"].AsInt = version;
			} else if (paramsJson ["gta_ver"].AsInt != version) {
				paramsJson ["gta_last_ver"].AsInt = paramsJson ["gta_ver"].AsInt;
				paramsJson ["gta_ver"].AsInt = version;
			}


			// Device fields are refreshed on every Init, overwriting any saved values.
			paramsJson ["st"].AsInt = AY_Utils.GetTargetType ();
			paramsJson ["sys_ver"] = SystemInfo.deviceModel + " " + SystemInfo.operatingSystem;
			paramsJson ["did"] = AY_Utils.GetDeviceId ().Replace ("-", string.Empty);
			paramsJson ["uuid"] = AY_Utils.GetDeviceUuid ();
			paramsJson ["aid"] = AY_Data.GetString ("appcfg", "aid", string.Empty);
			paramsJson ["device_class"].AsInt = 0;
			string deviceModel = SystemInfo.deviceModel;
			paramsJson ["model"] = deviceModel;
			// Model names starting with iPhone, iPad or iPod are classed as iOS with device
			// classes 1, 2 and 4; any other model is labelled Android and takes its class from
			// AY_Utils.
			if (deviceModel.StartsWith ("iPad") || deviceModel.StartsWith ("iPhone") || deviceModel.StartsWith ("iPod")) {
				paramsJson ["client"] = "iOS";
				if (deviceModel.StartsWith ("iPhone")) {
					paramsJson ["device_class"].AsInt = 1;
				} else if (deviceModel.StartsWith ("iPad")) {
					paramsJson ["device_class"].AsInt = 2;
				} else if (deviceModel.StartsWith ("iPod")) {
					paramsJson ["device_class"].AsInt = 4;
				}
			} else {
				paramsJson ["client"] = "Android";
				paramsJson ["device_class"].AsInt = AY_Utils.GetDeviceType ();
			}
		}

		static string GetLocaleCountry() {
			return AY_Utils.GetCountryCode ();
		}

		/// <summary>
		/// Seconds since install, or 0 before install_seconds exists.
		/// </summary>
		static int GetPlaySecondsFromInstall() {
			if (paramsJson ["install_seconds"] == null) {
				return 0;
			}
			return GetUtcDtSec () - paramsJson ["install_seconds"].AsInt;
		}

		/// <summary>
		/// A missing counter reads as 0.
		/// </summary>
		static int GetTodayOpenTimes() {
			return paramsJson ["open_count_today"].AsInt;
		}

		static int GetLocalTodayOpenTimes() {
			return paramsJson ["local_open_count_today"].AsInt;
		}

		/// <summary>
		/// Missing counters read as 0.
		/// </summary>
		static int GetOpenCount()
		{
			if (paramsJson ["open_count"] == null) {
				return 0;
			}
			return paramsJson ["open_count"].AsInt;
		}

		static int GetCloseCount()
		{
			if (paramsJson ["close_count"] == null) {
				return 0;
			}
			return paramsJson ["close_count"].AsInt;
		}

		static int GetInstallCount()
		{
			if (paramsJson ["install_count"] == null) {
				return 0;
			}
			return paramsJson ["install_count"].AsInt;
		}

		static bool initialized = false;
		/// <summary>
		/// Keeps the registered pause handler in a static field.
		/// </summary>
		static Action<bool> pauseHandler;

		/// <summary>
		/// Registers the built-in description tables; because TrackeventSetDescTable keeps the
		/// first table for a name, these cannot be replaced later through it.
		/// </summary>
		static void InitTrackeventDescTable() {

			if (paramsTrans == null) {
				paramsTrans = JSONNode.Parse ("{}");
			}

			// v1 is_update
			// v2 model
			// v3 sys_ver
			// v4 ui_lang
			// v5 timezone
			// v6 last_ver
			// v7 country_code
			paramsTrans ["install"] = JSONNode.Parse ("{ v1 : \"is_update\", v2 : \"model\", v3 : \"sys_ver\", v4 : \"ui_lang\", v5 : \"timezone\", v6 : \"last_ver\", v7 : \"sys_country\" }");

			paramsTrans ["close"] = JSONNode.Parse ("{ v1 : \"items\", v2 : \"coins\", v3 : \"curr_play_seconds\", v4 : \"today_play_seconds\", v5 : \"event_from\", v6 : \"sys_ver\", v7 : \"ui_lang\", v8 : \"timezone\" }");

			paramsTrans ["open"] = JSONNode.Parse ("{ v1 : \"items\", v2 : \"coins\", v3 : \"resume\" }");

			paramsTrans ["level_begin"] = JSONNode.Parse ("{ v1 : \"items\", v2 : \"coins\", v3 : \"level_difficulty\", v4 : \"level_num_played\", v5 : \"level_answer\" }");

			paramsTrans ["level_end"] = JSONNode.Parse ("{ v1 : \"level_passed\", v2 : \"use_items\", v3 : \"level_difficulty\", v4 : \"success_num\", v5 : \"failure_num\", v7 : \"level_trynum\", v8 : \"level_score\" }");

			paramsTrans ["iap_begin"] = JSONNode.Parse ("{ v2 : \"item_id\", v3 : \"iap_price\", v4 : \"event_from\", v5 : \"iap_num\", v6 : \"iap_method\" }");

			paramsTrans ["iap_end"] = JSONNode.Parse ("{ v1 : \"buy_result\", v2 : \"item_id\", v3 : \"iap_price\", v4 : \"event_from\", v5 : \"iap_num\", v6 : \"iap_method\", v7 : \"fail_reason\" }");

			paramsTrans ["screen_enter"] = JSONNode.Parse ("{ v1 : \"curr_scene\", v2 : \"prev_scene\" }");

			paramsTrans ["start_click"] = JSONNode.Parse ("{ v1 : \"btn_name\" }");

			paramsTrans ["stage_begin"] = JSONNode.Parse ("{ v1 : \"stage_id\", v2 : \"items\", v3 : \"coins\" }");

			paramsTrans ["stage_end"] = JSONNode.Parse ("{ v1 : \"stage_id\", v2 : \"items\", v3 : \"coins\" }");

			paramsTrans ["stage_unlock"] = JSONNode.Parse ("{ v1 : \"stage_id\", v2 : \"iap_price\", v3 : \"item_get_method\" }");

			paramsTrans ["item_got"] = JSONNode.Parse ("{ v1 : \"item_id\", v2 : \"item_num\", v3 : \"get_method\", v4 : \"event_from\" }");

			paramsTrans ["item_use"] = JSONNode.Parse ("{ v1 : \"item_id\", v2 : \"item_num\" }");

			paramsTrans ["share"] = JSONNode.Parse ("{ v1 : \"share_id\" }");

			paramsTrans ["coin_got"] = JSONNode.Parse ("{ v1 : \"coins\", v2 : \"coin_num\", v3 : \"get_method\", v4 : \"event_from\", v5 : \"iap_price\" }");

			paramsTrans ["set"] = JSONNode.Parse ("{ v1 : \"set_id\" }");

			paramsTrans ["ad_view"] = JSONNode.Parse ("{ v1 : \"ad_type\", v2 : \"ad_provider\" }");

			paramsTrans ["ad_click"] = JSONNode.Parse ("{ v1 : \"ad_type\", v2 : \"ad_provider\" }");

			paramsTrans ["shop_view"] = JSONNode.Parse ("{ v1 : \"event_from\", v2 : \"type\" }");

			paramsTrans ["shop_click"] = JSONNode.Parse ("{ v1 : \"event_from\", v2 : \"btn_name\" }");

			paramsTrans ["all_done"] = JSONNode.Parse ("{}");

			paramsTrans ["more_click"] = JSONNode.Parse ("{ v1 : \"event_from\" }");

			paramsTrans ["more_show"] = JSONNode.Parse ("{ v1 : \"event_from\" }");

			paramsTrans ["rate_view"] = JSONNode.Parse ("{ v1 : \"event_from\" }");

			paramsTrans ["rate_click"] = JSONNode.Parse ("{ v1 : \"event_from\", v2 : \"btn_name\" }");

			paramsTrans ["task_show"] = JSONNode.Parse ("{ v1 : \"event_from\" }");

			paramsTrans ["task_click"] = JSONNode.Parse ("{ v1 : \"event_from\", v2 : \"btn_name\" }");

			paramsTrans ["fb_conn_begin"] = JSONNode.Parse ("{}");

			paramsTrans ["fb_conn_end"] = JSONNode.Parse ("{ v1 : \"fb_conn\", v2 : \"fb_id\", v3 : \"fb_friends_num\" }");
		}

		static void BindSysEvent() {

			// In Editor mode, Application status always is pause or unpause.
			// So some informations is not caculated, like play time
			// but "close" event doesn't report, You should ensurce that.
			// 现在的处理方式是在editor模式下，如果在play之前暂停则会造成playModeStateChanged
			// pauseStatus总为true暂停状态，无法继续进行Unpause的统计，所以逻辑仅为参考.
			SetCurrentPlaySeconds (false);
			// Play timers start before any event, so the install and open uploads already carry
			// play-time fields.
			SetCurrPlaySeconds (GetUtcDtSec ());

			// The install event is sent before the open event, so install time and count are
			// recorded first.
			if (GetAppInstallInfo () == "install") {
				TrackeventInstall (0);
			} else if (GetAppInstallInfo () == "update") {
				TrackeventInstall (1);
			}

			TrackeventOpen (0);

			// Timers are folded or restarted before events fire; pause sends a close event, while
			// resume starts a new session and sends open with resume set to 1.
			pauseHandler = (bool pauseStatus) => {
				SetCurrentPlaySeconds (pauseStatus);
				SetCurrLevelPlaySeconds (pauseStatus);
				SetCurrentChallengePlaySeconds(pauseStatus);
				if (pauseStatus) {
					TrackeventClose();
				} else {
					SetCurrPlaySeconds (GetUtcDtSec ());
					TrackeventOpen (1);
				}
			};
			// The pause handler is registered with AY_Helper under logTag with the extra argument
			// 2.
			AY_Helper.AddOnSystem (logTag, pauseHandler, 2);

			int checkIntervalSec = 10;
			JSONNode recDt = JSONNode.Parse ("{ hour : 23, min : 59, sec : 59 }");
			bool didSendCheckClose = false;
			// Day-end check: when UTC time is within 10 seconds of the target 23:59:59, it sends
			// close, starts a new session and sets the daily play total to 0; with checks every 10
			// seconds, a tick usually falls in that window.
			Action dayEndCheck = () => {
				DateTime dt = GetUtcDt();
				// A sys/tclose flag moves the target to second 59 of the next minute, for example
				// 14:20:10 gives 14:21:59 and 10:59:30 gives 11:00:59; the flag is cleared at
				// once.
				if (AY_Data.GetBool("sys", "tclose", false)) {
					// for Test only ===========
					didSendCheckClose = true;
					AY_Data.SetBool("sys", "tclose", false, true);
					DateTime curDt = GetUtcDt();
					// check_key come at 02:33:34 in the morning,
					// if we want to check, may to wait til 02:34:05
					if (curDt.Minute < 59) {
						recDt["hour"].AsInt = curDt.Hour;
						recDt["min"].AsInt = curDt.Minute + 1;
					} else {
						recDt["hour"].AsInt = curDt.Hour + 1;
						recDt["min"].AsInt = 0;
					}
					recDt["sec"].AsInt = 59;
				}
				if (dt.Hour == recDt["hour"].AsInt &&
					dt.Minute == recDt["min"].AsInt &&
					Mathf.Abs(dt.Second - recDt["sec"].AsInt) < checkIntervalSec) {
					TrackeventClose ();
					SetCurrPlaySeconds (GetUtcDtSec ());
					SetTodayPlaySecond (0);
					// Set this status, such users can check again soon
					if (didSendCheckClose) {
						didSendCheckClose = false;
						recDt = JSONNode.Parse ("{ hour : 23, min : 59, sec : 59 }");
					}
				}
			};
			// Schedules dayEndCheck through AY_Helper every checkIntervalSec seconds, with -1 as
			// the last argument.
			AY_Helper.PerformWithDelay(checkIntervalSec, dayEndCheck, -1);
		}

		/// <summary>
		/// Starts the Adjust and iAd helpers before any event is tracked.
		/// </summary>
		static void InitTrackEventExtension()
		{
			AY_Adjust.Init ();
			AY_IAd.Init ();
		}

		/// <summary>
		/// Runs after the upload and gets the original event, not the enriched runtime fields.
		/// </summary>
		static void TrackEventExtension(JSONNode eventJson)
		{
			TrackEventExtensionFB (eventJson);
			AY_Adjust.TrackEventExtensionAdjust (eventJson);
		}

		/// <summary>
		/// Only successful level_end and iap_end events reach Facebook: a level end logs the
		/// current level, and a purchase logs the parsed price in USD with the item id and max
		/// level, which defaults to "1".
		/// </summary>
		static void TrackEventExtensionFB(JSONNode eventJson)
		{
			// if purchase success report to FB . 
			if (eventJson ["event_name"].Value == "iap_end" && eventJson ["v1"].AsInt == 1 ||
				eventJson ["event_name"].Value == "level_end" && eventJson ["v1"].AsInt == 1) {
				if(eventJson ["event_name"].Value == "level_end") {
					AY_Facebook.LogEventLevelEnd ((TrackeventGetCurLevel ()).ToString ());
				} else if (eventJson ["event_name"].Value == "iap_end") {
					float availableIapPrice = 0;
					float.TryParse (eventJson ["v3"].Value, out availableIapPrice);
					string maxLevel = "1";
					if (paramsJson != null && paramsJson ["max_level"] != null) {
						maxLevel = paramsJson ["max_level"].Value;
					}
					AY_Facebook.LogEventPurchase (availableIapPrice, "USD", eventJson ["v2"], maxLevel);
				}
			}
		}
	}
}
