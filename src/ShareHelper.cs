/*
 * Opens Facebook or Twitter sharing and reports the outcome through callbacks of the form
 * (success, reward). Rewarded shares wait for the platform result, where 0 means success, and then
 * store a flag through Player.SetMeData. Unrewarded shares report at once without waiting.
 */
using System;
using RalbeVex;
using UnityEngine;
using SimpleJSON;
using RalbeVex.Public;

public class ShareHelper
{
		public enum Platform
		{
				Facebook,
				Twitter
		}
 
		/// <summary>
		/// The callback's second value tells the caller whether to grant a reward.
		/// </summary>
		public static void Share (Platform platform = Platform.Facebook, bool hasReward = false,Action<bool, bool> callback = null)
		{
				if (platform == Platform.Facebook) {
						if (hasReward) {
								AY_Share.ShareWithFacebook (delegate(int success) {
										// A result of 0 marks the platform's share flag and
										// reports (true, true); any other result reports (false,
										// false).
										if (success == 0) {
												GameApp.player.SetMeData<bool> ("apprecorder", RecordKey.FBShareOnce, true);
												if (callback != null) {
														callback (true, true);
												}
										} else if (callback != null) {
												callback (false, false);
										}
								});
						} else {
								// Reports (true, false) right after starting the share, whatever
								// its outcome.
								AY_Share.ShareWithFacebook ();
								if (callback != null) {
										callback (true, false);
								}
						}
				} else if (platform == Platform.Twitter) {
						if (hasReward) {
								// Same rule as the Facebook branch, using the localized message
								// and the Twitter flag.
								AY_Share.ShareWithTwitter (AY_Localization.GetText ("TwitterShareMessage"), delegate(int success) {
										if (success == 0) {
												GameApp.player.SetMeData<bool> ("apprecorder", RecordKey.TwitterShareOnce, true);
												if (callback != null) {
														callback (true, true);
												}
										} else if (callback != null) {
												callback (false, false);
										}
								});
						} else {
								AY_Share.ShareWithTwitter (AY_Localization.GetText ("TwitterShareMessage"));
								if (callback != null) {
										callback (true, false);
								}
						}
				}


		}
 
		/// <summary>
		/// Tracks a separate flag per stage, so only the first successful share of a given stage
		/// reports a reward.
		/// </summary>
		public static void ShareStage (Platform platform = Platform.Facebook, int stageIndex = 1, Action<bool, bool> callback = null )
		{
				
				if (platform == Platform.Twitter) {
						AY_Share.ShareWithTwitter (AY_Localization.GetText ("TwitterShareMessage"),delegate(int success) {
								bool once= false;
								// The reward value is true only when the share succeeds and this
								// stage's flag was not set before.
								if (success == 0 && !GameApp.player.GetMeData<bool>("apprecorder", RecordKey.ShareStage+stageIndex, false)){
										GameApp.player.SetMeData<bool> ("apprecorder", RecordKey.ShareStage + stageIndex, true);
										once = true;
								} 
								if(callback!=null){
									callback(success == 0,once);
								}
						}); 
				} else if (platform == Platform.Facebook) {
						// Same per-stage rule as the Twitter branch.
						AY_Share.ShareWithFacebook (delegate(int success) {
								bool once= false;
								if (success == 0 && !GameApp.player.GetMeData<bool>("apprecorder", RecordKey.ShareStage+stageIndex, false)){
										GameApp.player.SetMeData<bool> ("apprecorder", RecordKey.ShareStage + stageIndex, true);
										once = true;
								} 
								if(callback!=null){
									callback(success == 0,once);
								}
						});    
				}
		}
}
