/*
 * Keeps the player's progress records and handles what happens when a puzzle is won. Two
 * PlayerRecoder copies hold the same fields. The local copy is read from and written to AY_Data.
 * The remote copy mirrors the Level field through AY_Api, keyed by the Facebook id. InitData or
 * GetLocalRecoder must load the records before the level queries and win handlers use them. Each
 * win handler builds a LevelWinInfo, may grant hints, saves progress, tracks analytics, shows an
 * interstitial and keeps the result for lastLevelWinInfo. Generic helpers read and write typed
 * values locally or remotely, and run once-only events flagged under eventrecorder.
 */
using UnityEngine;
using RalbeVex.Public;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class Player {

		/// <summary>
		/// Reads the id from the profile AY_Facebook holds for the current session.
		/// </summary>
		public string fbId {
				get {
						return AY_Facebook.me.fbId;
				}
		}

		public bool IsFBConnected ()
		{
				return AY_Facebook.IsConnected ();
		}

		/// <summary>
		/// Wraps one raw string and parses it on demand; GetMeRemoteData also calls the static
		/// converters directly.
		/// </summary>
		public class DataEntity
		{
				public string value = null;

				public DataEntity (string value = null)
				{
						this.value = value;
				}

				/// <summary>
				/// Only "1", or "true" in any letter case, gives true; null and any other text give
				/// false.
				/// </summary>
				public static bool ToBool (object data)
				{
						bool value = false;

						if (data != null) {
								if (data.ToString () == "1" || ((string)data).ToLower () == "true")
										value = true;
						}

						return value;
				}

				/// <summary>
				/// A failed parse leaves 0, so both null and non-numeric text read as 0.
				/// </summary>
				public static int ToInt (object data)
				{
						int value = 0;
						if (data != null) {
								int.TryParse ((string)data, out value);
						}
						return value;
				}

				/// <summary>
				/// Same rule as ToInt: null or unparsable text reads as 0.
				/// </summary>
				public static float ToFloat (object data)
				{
						float value = 0;
						if (data != null) {
								float.TryParse ((string)data, out value);
						}
						return value;
				}

				public static string ToString (object data)
				{
						string value = null;
						if (data != null) {
								value = (string)data;
						}
						return value;
				}

				public int AsInt {
						get {
								return (ToInt (value));
						}
				}

				public bool AsBool {
						get {
								return (ToBool (value));
						}
				}

				public string AsString {
						get {
								return (ToString (value));
						}
				}
				
				public float AsFloat {
						get {
								return (ToFloat (value));
						}
				}

		}
		/// <summary>
		/// Snapshot of progress; Level is a one-based overall index that MainLevel and SubLevel
		/// split through the level manager.
		/// </summary>
		public class PlayerRecoder
		{
				public int Level = 1;
				public int DailyTopReachedLevel = 1;
				public int DailyTopFinishedLevel = 0;

				public int MainLevel { 
						get { 
								return GameApp.levelMgr.ConvertToPack(Level);
						} 
				}

				public int SubLevel { 
						get { 
								return GameApp.levelMgr.ConvertToSubLevel(Level);
						} 
				}
		}
		/// <summary>
		/// Result of one win; the handlers below set Mode to 0 for normal, 1 for daily and 2 for
		/// fetched puzzles.
		/// </summary>
		public class LevelWinInfo
		{
			public int Mode;
			
			public int SelectedLevel;
			public int SelectedSubLevel;
			public int SelectedMainLevel;
			/// <summary>
			/// Two values filled by ScoreGetByLevel, and only in normal mode.
			/// </summary>
			public int[] Score = new int[2];

			public bool IsNewLevel = false;
			public bool IsMainLevelFinished = false;
			public bool IsAllLevelFinished = false;
			public bool HasMainLevelReward = false;
		}
		public bool _win_main_panel_test = false;
		public bool _win_all_panel_test = false;
		/// <summary>
		/// RateHelper reads _rate_test and _qu_test, shows its prompt once and clears the flag.
		/// </summary>
		public bool _rate_test = false;
		public bool _qu_test = false;
		public bool _non_invitable_friends_test = false;

		/// <summary>
		/// Server-side mirror; IncreaseLevel and the daily savers compare it with the local copy to
		/// decide when to post.
		/// </summary>
		PlayerRecoder remoteRecoder = new PlayerRecoder ();
		PlayerRecoder localRecoder = new PlayerRecoder ();
		/// <summary>
		/// Filled only by UpdateRemoteCache when GetMeRemoteData seeds a default.
		/// </summary>
		Dictionary<string, DataEntity> remoteCache = new Dictionary<string, DataEntity> ();
		LevelWinInfo _lastLevelWinInfo = null;
		
		LevelMgr levelMgr {
				get {
						return GameApp.levelMgr;
				}
		}

	//local record
		public int TopLevel { 
				get { 
						return	localRecoder.Level;
				} 
		}
		
		public int TopMainLevel { 
				get { 
						return	levelMgr.ConvertToPack (TopLevel);
				} 
		}
		
		public int TopSubLevel { 
				get { 
						return	levelMgr.ConvertToSubLevel (TopLevel);
				} 
		}		
		
		/// <summary>
		/// Takes the larger of the two copies, so progress recorded on either side counts.
		/// </summary>
		public int DailyTopReachedLevel { 
				get { 
						return	 Mathf.Max (localRecoder.DailyTopReachedLevel, remoteRecoder.DailyTopReachedLevel);
				} 
		}
		
		public int DailyTopFinishedLevel { 
				get { 
						return	 Mathf.Max (localRecoder.DailyTopFinishedLevel, remoteRecoder.DailyTopFinishedLevel);
				} 
		}
		
		//other data
		public LevelWinInfo lastLevelWinInfo {
				get {
						return _lastLevelWinInfo;
				}
		}

		#region level operation

		/// <summary>
		/// Rebuilt from the pack and sub level on each read rather than stored.
		/// </summary>
		public int SelectedLevel {
				get {
						return levelMgr.ConvertToLevel (SelectedMainLevel, selectedSubLevel);			
				}
		}

		/// <summary>
		/// Splits an overall level into both selection fields in one call.
		/// </summary>
		void SetSelectedLevel (int level)
		{
				levelMgr.ConvertToPackAndSubLevel(level, out selectedMainLevel, out selectedSubLevel);
		}

		int selectedMainLevel = 1;
		public int SelectedMainLevel {
				get {
						return selectedMainLevel;
				}
				set {
						selectedMainLevel = value;
				}
		}

		int selectedSubLevel = 1;
		public int SelectedSubLevel {
				get {
						return selectedSubLevel;
				}
				set {
						selectedSubLevel = value;
				}
		}

		/// <summary>
		/// Moves the selection forward by count; the local top is only ever raised. For example,
		/// selected 5 with top 5 and count 1 makes both 6 and saves.
		/// </summary>
		void IncreaseLevel (int count = 1,bool saveNow = true)
		{
				SetSelectedLevel (SelectedLevel + count);
				//handle level record
				if (SelectedLevel > localRecoder.Level) {
						localRecoder.Level = SelectedLevel;
						if (saveNow)
								SaveRecoderToLocal ();
				}
				//handle remote record
				if (remoteRecoder.Level != localRecoder.Level) {
						remoteRecoder.Level = localRecoder.Level;
						if (saveNow)
						PostRecoderToRemote ();
				}
		}
		
		public bool IsNewLevel ()
		{
				// Equality counts because the top record is the furthest level reached, which is
				// the one being played but not yet won.
				return SelectedLevel >= TopLevel;
		}
		
		bool IsAllLevelFinished ()
		{
				// True on the last level or any index past it.
				return SelectedLevel >= GameApp.levelMgr.levelCount;
		}
		
		bool IsMainLevelFinished ()
		{
				return GameApp.levelMgr.IsLastLevelOfPack (SelectedLevel);
		}

		#endregion



		#region daily level operation

		public bool IsCurrentDailyLevelUnReached ()
		{
			// Compares with the local reached mark only; the remote mark is ignored here.
			return levelMgr.CurrentDailyLevel > localRecoder.DailyTopReachedLevel;
		}
		
		public bool IsCurrentDailyLevelStrange ()
		{
				return levelMgr.CurrentDailyLevel < localRecoder.DailyTopReachedLevel;
		}
		
		public void SaveDailyTopReachedLevel ()
		{
				// Each copy is raised on its own and written only when the current daily level
				// exceeds it, so repeated calls do nothing.
				if (levelMgr.CurrentDailyLevel > localRecoder.DailyTopReachedLevel) {
						localRecoder.DailyTopReachedLevel = levelMgr.CurrentDailyLevel;
						SaveRecoderToLocal ();
				}
				if (levelMgr.CurrentDailyLevel > remoteRecoder.DailyTopReachedLevel) {
						remoteRecoder.DailyTopReachedLevel = levelMgr.CurrentDailyLevel;
						PostRecoderToRemote ();
				}
		}

		//reached but not finished
		bool isRewardDailyLevel (int dailyLevel)
		{
			// The level must be above both finished marks, so a level finished on either side
			// gives no second reward.
			return dailyLevel > localRecoder.DailyTopFinishedLevel && dailyLevel > remoteRecoder.DailyTopFinishedLevel;
		}
		
		public void SaveDailyTopFinishedLevel (int saveDailyLevel)
		{
				// Same ratchet as the reached mark: lower or equal values are ignored for each
				// copy.
				if (saveDailyLevel > localRecoder.DailyTopFinishedLevel) {
						localRecoder.DailyTopFinishedLevel = saveDailyLevel;
						SaveRecoderToLocal ();
				}
				if (saveDailyLevel > remoteRecoder.DailyTopFinishedLevel) {
						remoteRecoder.DailyTopFinishedLevel = saveDailyLevel;
						PostRecoderToRemote ();
				}
		}
		#endregion



		#region fetched puzzle operation

		string _fetchedPuzzleID = null;
		LevelInfo _fetchedPuzzle = null;
		
		public string fetchedPuzzleID {
				get {
						return _fetchedPuzzleID;
				}
				set {
						_fetchedPuzzleID = value;
				}
		}
		
		public int fetchedPuzzleID_Base10 {
				get {
						// Converts the stored base-32 id text into an integer through GameUtils.
						return GameUtils.Base32To10 (_fetchedPuzzleID);
				}
		}
		
		public LevelInfo fetchedPuzzle {
				get {
						return _fetchedPuzzle;
				}
				set {
						_fetchedPuzzle = value;
				}
		}

		#endregion



		#region level win

		public LevelWinInfo HandleNormalLevelUp (int tryPressCount, float packRewardAlertDelay = 0.017f)
		{
			// All fields are captured before IncreaseLevel runs, so they describe the level just
			// won, not the next one.
			LevelWinInfo levelWinInfo = new LevelWinInfo ();

			levelWinInfo.Mode = 0;
			levelWinInfo.SelectedLevel = SelectedLevel;
			levelWinInfo.SelectedSubLevel = SelectedSubLevel;
			levelWinInfo.SelectedMainLevel = SelectedMainLevel;
			levelWinInfo.IsNewLevel = IsNewLevel ();
			levelWinInfo.IsMainLevelFinished = IsMainLevelFinished ();
			levelWinInfo.IsAllLevelFinished = IsAllLevelFinished ();
			
			levelMgr.ScoreGetByLevel (SelectedMainLevel, SelectedSubLevel, out levelWinInfo.Score [0], out levelWinInfo.Score [1]);
			//reward
			if (!levelWinInfo.IsAllLevelFinished && levelWinInfo.IsNewLevel && levelWinInfo.IsMainLevelFinished) {
					// The parameter is either "N" or "start-cycle"; splitting on '-' drops empty
					// pieces.
					string levelUpRewardPer = AY_Data.GetString ("appparams", "levelup_reward_per", ParamsUtils.GetDefault<string> ("levelup_reward_per"));
					string[] perStrs = levelUpRewardPer.Split (new char[] {
							'-'
					}, StringSplitOptions.RemoveEmptyEntries);
					// A failed TryParse writes 0 into its output, and the clamps below then turn
					// that into 1.
					int perStart = 1;
					int perCycle = 1;
					// With a single number, start and cycle are the same value.
					if (perStrs.Length >= 1) {
							int.TryParse (perStrs [0], out perStart);
							int.TryParse (perStrs [0], out perCycle);
					}
					if (perStrs.Length >= 2) {
							int.TryParse (perStrs [0], out perStart);
							int.TryParse (perStrs [1], out perCycle);
					}
					perStart = Mathf.Max (1, perStart);
					perCycle = Mathf.Max (1, perCycle);
					if (SelectedMainLevel >= perStart) {
							// For example "3-2" rewards packs 3, 5, 7 and so on, and "4" rewards
							// packs 4, 8, 12.
							if (SelectedMainLevel == perStart || (SelectedMainLevel - perStart) % perCycle == 0) {
									levelWinInfo.HasMainLevelReward = true;
									
									int hintCount = AY_Data.GetInt ("appparams", "levelup_reward", ParamsUtils.GetDefault<int> ("levelup_reward"));
									// The delay argument comes from packRewardAlertDelay.
									HintMgr.IncreaseHint (hintCount, 3, hintCount + "_0", packRewardAlertDelay);
							}
					}
			}

			AY_GTA.TrackeventLevelEnd (1, SelectedMainLevel, tryPressCount, SelectedLevel);

			// Evaluated before IncreaseLevel, so TopMainLevel + 1 names the pack being unlocked.
			if (IsNewLevel () && IsMainLevelFinished ()) {
					AY_GTA.TrackeventStageUnlock (((TopMainLevel + 1).ToString () +"_"+ AY_Localization.GetText ("MainLevelN" + (TopMainLevel + 1), "FinishGame")), "0", "2");
			}
					
			// After this call SelectedLevel points at the following level and the records are
			// saved or posted.
			IncreaseLevel (1,true);

			ADHelper.ShowADInterstitial ("levelend");


			// Kept so screens opened later can read the same result through lastLevelWinInfo.
			_lastLevelWinInfo = levelWinInfo;
			return levelWinInfo;
		}

		public LevelWinInfo HandleDailyLevelWin (int dailyLevel, int mapSize, int tryPressCount)
		{
				// Daily wins carry the daily level number and leave the pack fields at 0.
				LevelWinInfo levelWinInfo = new LevelWinInfo ();

				levelWinInfo.Mode = 1;
				levelWinInfo.SelectedLevel = dailyLevel;
				levelWinInfo.SelectedSubLevel = 0;
				levelWinInfo.SelectedMainLevel = 0;
				levelWinInfo.IsNewLevel = false;
				levelWinInfo.IsMainLevelFinished = false;
				levelWinInfo.IsAllLevelFinished = false;

				//reward
				if (isRewardDailyLevel (dailyLevel)) {
						// This reward check must come before SaveDailyTopFinishedLevel, which
						// raises the finished mark and would make the check false.
						int hintCount = AY_Data.GetInt ("appparams", "dp_reward_hint", ParamsUtils.GetDefault<int> ("dp_reward_hint"));
						HintMgr.IncreaseHint (hintCount, 3, hintCount + "_0", 0.8f);
				}
				
				SaveDailyTopFinishedLevel (dailyLevel);

				NotificationMgr.ModifyDailyNotificationOnDailyFinished();

				AY_GTA.TrackeventLevelEnd (1, mapSize, tryPressCount, 0);

				ADHelper.ShowADInterstitial ("levelend");

				_lastLevelWinInfo = levelWinInfo;
				return levelWinInfo;
		}

		public LevelWinInfo HandleFetchedLevelWin (int mapSize, int tryPressCount)
		{
				// Fetched puzzles change no progress record and grant no reward; fetchedPuzzleID
				// must already be set for PassPuzzle.
				LevelWinInfo levelWinInfo = new LevelWinInfo ();

				levelWinInfo.Mode = 2;
				levelWinInfo.SelectedLevel = 0;
				levelWinInfo.SelectedSubLevel = 0;
				levelWinInfo.SelectedMainLevel = 0;
				levelWinInfo.IsNewLevel = false;
				levelWinInfo.IsMainLevelFinished = false;
				levelWinInfo.IsAllLevelFinished = false;

				

				
				AY_GTA.TrackeventLevelEnd (1, mapSize, tryPressCount, 0);

				AY_Puzzle.PassPuzzle(fetchedPuzzleID);

				ADHelper.ShowADInterstitial ("levelend");
			
				_lastLevelWinInfo = levelWinInfo;
				return levelWinInfo;
		}

		#endregion


		
    //0 normal is unreached
    //1 normal is reached
    //3 daily level no reasonable
    //4 daily level reached yesterday
		public int GetDailyLevelState ()
		{
				// Besides the listed codes, a daily level that is reasonable but not effective
				// gives 4 when below the reached mark, otherwise 2 if levelMgr reports it
				// finished, else 5.
				int result = 0;
				if (!levelMgr.IsReasonableDailyLevel) {
						result = 3;
				} else if (levelMgr.IsEffectiveDailyLevel) {
						if (IsCurrentDailyLevelUnReached ()) {
								result = 0;
						} else {
								result = 1;
						}
				} else {
						result = 5;
						if (IsCurrentDailyLevelStrange ()) {
								result = 4;
						} else if (levelMgr.IsCurrentLevelFinished) {
								result = 2;
						}
				}

				return result;
		}

		public void HintGetLevelUsedCount (string levelCateg, int level, out bool isSolved, out int hintCount)
		{
				hintCount = 0;
				isSolved = false;
				// "n" is the fallback for a missing entry; the last character of a real record is
				// '1' when solved.
				string record = AY_Data.GetString (levelCateg, level.ToString (), "n");
				if (record != "n") {
						isSolved = record [record.Length - 1] == '1';
						hintCount = 0;
						if (record [0] != 'q') {
								// Sums each character of the first Length / 2 - 1 characters as a
								// digit; a record 8 characters long sums its first 3.
								string clearCounts = record.Substring (0, record.Length / 2 - 1);
								for (int i = 0; i < clearCounts.Length; i++) {
										hintCount += int.Parse (clearCounts [i].ToString ());
								}
						} else {
								// A record starting with 'q' is split on '_' and sums (count - 3)
								// / 2 fields from index 1; with 7 fields it adds fields 1 and 2.
								string[] args = record.Split (new char[] {
										'_'
								});
								for (int i = 0; i < (args.Length - 3) / 2; i++) {
										hintCount += int.Parse (args [i + 1]);
								}
						}
				}


		}

		public void HintGetLevelUsedCount (int mainLevel, int subLevel, out bool isSolved, out int hintCount)
		{
				// Maps pack and sub level to the overall index and reads the "hintrecorder"
				// category.
				int level = GameApp.levelMgr.ConvertToLevel (mainLevel, subLevel);
				HintGetLevelUsedCount ("hintrecorder", level, out isSolved, out hintCount);
		}

	



    //local data
		void SaveRecoderToLocal ()
		{
				// The first two writes pass false in the save-flag position that SetMeData uses;
				// the third leaves that argument at its default.
				AY_Data.SetInt ("apprecorder", RecordKey.Level, localRecoder.Level, false);
			
				AY_Data.SetInt ("apprecorder", RecordKey.DailyTopReachedLevel, localRecoder.DailyTopReachedLevel, false);
			
				AY_Data.SetInt ("apprecorder", RecordKey.DailyTopFinishedLevel, localRecoder.DailyTopFinishedLevel);
		}

		public void GetLocalRecoder ()
		{
				// On the first run, seeds stored values so the reads below find them; the FirstRun
				// flag stops this from repeating.
				if (!AY_Data.GetBool ("eventrecorder", RecordKey.FirstRun, false)) {
						AY_Data.SetBool ("eventrecorder", RecordKey.FirstRun, true);
						AY_Data.SetInt ("apprecorder", RecordKey.Level, 1);
						AY_Data.SetInt ("apprecorder", RecordKey.DailyTopReachedLevel, levelMgr.InitTopReachedLevel);
						AY_Data.SetInt ("apprecorder", RecordKey.DailyTopFinishedLevel, levelMgr.InitTopFinishedLevel);
				}
				// Fallbacks match the seeded values in case an entry is missing.
				localRecoder.Level = AY_Data.GetInt ("apprecorder", RecordKey.Level, 1);
				localRecoder.DailyTopReachedLevel = AY_Data.GetInt ("apprecorder", RecordKey.DailyTopReachedLevel, levelMgr.InitTopReachedLevel);
				localRecoder.DailyTopFinishedLevel = AY_Data.GetInt ("apprecorder", RecordKey.DailyTopFinishedLevel, levelMgr.InitTopFinishedLevel);
		}

    public void TryFixProcess(){
        // When the version recorded before the update is lower than the configured threshold, the
        // stored level is raised by one and reloaded into memory.
        int fix_ver=AY_Data.GetInt("gameparams","process_fix_ver",ParamsUtils.GetDefault<int>("process_fix_ver"));
        if(AY_RalbeVex.GetVersionBeforeUpdate()<fix_ver){
           // Nothing here records that this ran, so each call that passes the version check adds
           // another level.
           AY_Data.SetInt ("apprecorder", RecordKey.Level, AY_Data.GetInt ("apprecorder", RecordKey.Level, 0)+1);
           GetLocalRecoder(); 
        }
    }
		
		//Remote data
		void PostRecoderToRemote ()
		{
				// Posts only Level and only when a Facebook user id exists; the value is reduced
				// by one, so local level 5 is stored as 4.
				if (AY_Facebook.GetUserId () != null) {
						Dictionary<string, int> paramsInt = new Dictionary<string, int> ();
						paramsInt.Add (RecordKey.Level, remoteRecoder.Level - 1);
						AY_Api.SetLargeFBData (AY_Facebook.GetUserId (), paramsInt, "levelend", String.Empty);          
				}
		}
		
		/// <summary>
		/// Connects first; on success it fetches this user's Level entry and reports through
		/// callback whether usable data came back.
		/// </summary>
		public void GetRemoteRecoder (Action<bool> callback = null)
		{
				AY_Facebook.CheckConnect (delegate(bool success) {
						if (success) {
								List<string> friends = new List<string> ();
								friends.Add (AY_Facebook.me.fbId);
			
								List<string> categs = new List<string> ();
								categs.Add (RecordKey.Level);
				
								AY_Api.GetFBData (friends, categs, delegate(string JsnString) {
										if (string.IsNullOrEmpty (JsnString)) {
												// An empty response resets the remote level to 1 and
												// reports false.
												remoteRecoder.Level = 1;
												if (callback != null)
														callback (false);
										} else {
												JSONNode recordJson = JSONNode.Parse (JsnString);
												// Adding 1 reverses the minus one in
												// PostRecoderToRemote, so a stored 4 reads back as
												// level 5.
												remoteRecoder.Level = recordJson ["response"] [AY_Facebook.me.fbId] [RecordKey.Level].AsInt + 1;
												if (callback != null)
														callback (true);
										}
								});
						} else {
								if (callback != null)
										callback (false);
						}
				});
		}
		
		public void InitData (bool requireRemote = false, Action<bool> callback = null)
		{
				if (requireRemote) {
						GetRemoteRecoder (delegate(bool success) {
								// Local loading runs after the remote reply, so the callback sees
								// both copies loaded; it reports the remote result.
								GetLocalRecoder ();
				    if (callback != null)
										callback (success);
						});
				} else {
						GetLocalRecoder ();
						// Without a remote load, success is reported at once.
						if (callback != null)
								callback (true);
				}
		}

    /// <summary>
    /// Adds the key or replaces the value of its existing entry.
    /// </summary>
    void UpdateRemoteCache(string key,string value){
        if(remoteCache.ContainsKey(key)){
           remoteCache[key].value=value;
        }else{
           remoteCache.Add(key,new DataEntity(value));
        }
    }

		public void SetMeData<T> (string category, string key, T value, bool saveNow = true)
		{
				// Dispatches on the type argument; types other than bool, int, float and string
				// are ignored without writing anything.
				if (typeof(T) == typeof(bool)) {
						AY_Data.SetBool (category, key, (bool)(object)value, saveNow);
				} else if (typeof(T) == typeof(int)) {
						AY_Data.SetInt (category, key, (int)(object)value, saveNow);
				} else if (typeof(T) == typeof(float)) {
						AY_Data.SetFloat (category, key, (float)(object)value, saveNow);
				} else if (typeof(T) == typeof(string)) {
						AY_Data.SetString (category, key, (string)(object)value, saveNow);
				}


		}
		
		public T GetMeData<T> (string category, string key, T defaultValue)
		{
				if (typeof(T) == typeof(bool)) {
						return (T)(object)AY_Data.GetBool (category, key, (bool)(object)defaultValue);
				} else if (typeof(T) == typeof(int)) {
						return (T)(object)AY_Data.GetInt (category, key, (int)(object)defaultValue);
				} else if (typeof(T) == typeof(float)) {
						return (T)(object)AY_Data.GetFloat (category, key, (float)(object)defaultValue);
				} else if (typeof(T) == typeof(string)) {
						return (T)(object)AY_Data.GetString (category, key, (string)(object)defaultValue);
				}
				// Unsupported types return default(T) without reading storage.
				return default(T);
		}
		
		public void GetMeRemoteData<T> (string category, string key, T defaultValue, Action<bool, T> callback)
		{
        // Remote keys join category and key with '_', so "apprecorder" and "X" give
        // "apprecorder_X".
        string remoteKey=category+"_"+key;
				List<string> friends = new List<string> ();
				friends.Add (AY_Facebook.me.fbId);			
				List<string> categs = new List<string> ();
				categs.Add (remoteKey);



				AY_Api.GetFBData (friends, categs, delegate(string JsnString) {
						if (string.IsNullOrEmpty (JsnString)) {
								// An empty reply reports failure with default(T) rather than
								// defaultValue.
								if (callback != null)
										callback (false, default(T));          
						} else {
								JSONNode recordJson = JSONNode.Parse (JsnString);
								T responseValue = default(T);
                            
								// With no stored entry, the default is written to the server and
								// the cache and returned as a success.
								if (recordJson ["response"].Count == 0) {
										string defaultValueStr = String.Empty;
 										// Booleans are stored as "1" or "0" so DataEntity.ToBool
 										// reads them back correctly.
 										if (typeof(T) == typeof(bool)) {
                        defaultValueStr=((bool)(object)defaultValue)?"1":"0";
                    }else{
                        defaultValueStr=defaultValue.ToString();
                    }
                    UpdateRemoteCache(remoteKey,defaultValueStr);
										AY_Api.SetFBData (AY_Facebook.me.fbId, new Dictionary<string, string>() { { remoteKey, defaultValueStr} }, "levelend", String.Empty);  
										responseValue = defaultValue;                        
								} else {
										// An existing entry is converted with the same DataEntity
										// rules, so unparsable text becomes false or 0.
										string valueStr = (string)recordJson ["response"] [AY_Facebook.me.fbId] [remoteKey];									
										if (typeof(T) == typeof(bool)) {
												responseValue = (T)(object)Player.DataEntity.ToBool (valueStr);
										} else if (typeof(T) == typeof(int)) {
												responseValue = (T)(object)Player.DataEntity.ToInt (valueStr);
										} else if (typeof(T) == typeof(float)) {
												responseValue = (T)(object)Player.DataEntity.ToFloat (valueStr);
										} else if (typeof(T) == typeof(string)) {
												responseValue = (T)(object)valueStr;
										}
								}
								if (callback != null)
										callback (true, responseValue);  
						}

				});
		}

		public void ConditionEvent(string eventName ,Action conditionEvent){
				// Runs the action once; the flag is stored only after it returns, so an exception
				// leaves the event pending.
				if(!GetMeData<bool>("eventrecorder",eventName,false)){
						conditionEvent();
						SetMeData<bool>("eventrecorder",eventName,true);
				}	
		}
		
		public void ConditionEvent(string eventName ,Func<bool> conditionEvent, int isBoolcallback = 1){
				if(!GetMeData<bool>("eventrecorder",eventName,false)){
						// The flag is set only when the function returns true, so the event runs
						// again on every call until it does.
						if(conditionEvent()){
								SetMeData<bool>("eventrecorder",eventName,true);
						}
				}
		}


}
