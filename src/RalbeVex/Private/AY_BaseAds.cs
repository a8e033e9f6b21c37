/*
 * AY_BaseAds is the base for ad providers. It keeps banner, rewarded and interstitial state flags
 * and offers virtual hooks that do nothing here. Its protected handlers are meant to be called
 * when the provider reports an event. Show methods only record the tag, set the flags and return
 * false, and the handlers dispatch events through AY_EventDispatcher, record analytics and reset
 * state. Opening an interstitial arms a coroutine that, after three real-time seconds, lets any
 * key close it. AdsReward carries a reward's type and amount.
 */
using System.Collections;
using UnityEngine;
using RalbeVex.Public;

namespace RalbeVex.Private {

	public class AY_BaseAds {
		
		protected AdType supportAdType;
		/// <summary>
		/// When true, opening or hiding a banner skips the "adbanner_show" or "adbanner_hide"
		/// event.
		/// </summary>
		protected bool bannerSlience = false;
		/// <summary>
		/// Fills the key "last_ad_{0}_time", which becomes "last_ad_as_time" when the close time is
		/// stored.
		/// </summary>
		protected string ADTYPE_INTERSTITIAL = "as";

		/// <summary>
		/// Keeps the id from AY_Helper.AddOnAnyKey so the listener can later be removed.
		/// </summary>
		private int anyKeyActionId;
		private string bannerTag;
		protected string intersititialTag = string.Empty;

		public virtual string adProvider {
			get {
				return string.Empty;
			}
		}

		protected virtual string adProviderShort {
			get {
				return string.Empty;
			}
		}

		public virtual bool bannerSupported {
			get {
				return false;
			}
		}

		//----------------------------------------
		// Banner Ads
		//----------------------------------------
		
		protected bool isBannerShow = false;
		protected bool isBannerAlreadyShown = false;

		/// <summary>
		/// Records the tag and silence flag and marks the banner as wanted; the result here is
		/// false.
		/// </summary>
		public virtual bool ShowBanner(string adTag, bool isSlience) {
			bannerTag = adTag;
			bannerSlience = isSlience;
			isBannerShow = true;
			return false;
		}

		/// <summary>
		/// Clears both flags, so IsBannerAlreadyShow is false again until the next OnBannerOpened.
		/// </summary>
		public virtual void HideBanner(bool isSlience) {
			bannerSlience = isSlience;
			isBannerShow = false;
			isBannerAlreadyShown = false;
		}

		public virtual bool IsBannerAlreadyShow() {
			return isBannerAlreadyShown;
		}

		public virtual bool IsBannerShow() {
			return isBannerShow;
		}

		public virtual float GetBannerHeight(RectTransform destTransform=null) {
			return 0f;
		}

		public virtual void RefreshBanner() {
		}

		protected virtual void OnBannerOpened() {
			isBannerAlreadyShown = true;
			AY_ADBannerBG.Show ();
			if (!bannerSlience) {
				// Sends the banner height cast to int; in this class GetBannerHeight returns 0.
				AY_EventDispatcher.Instance.Dispatch ("adbanner_show", (int)GetBannerHeight());
			}
			AY_GTA.TrackeventAdView ("banner", "admob", bannerTag);
		}

		protected virtual void OnBannerHided() {
			AY_ADBannerBG.Hide ();
			if (!bannerSlience) {
				AY_EventDispatcher.Instance.Dispatch ("adbanner_hide");
			}
		}

		protected virtual void OnBannerClicked() {
			AY_GTA.TrackeventAdClick("banner", "admob", bannerTag);
		}

		public virtual void LoadRewardAds() {
		}

		public virtual bool IsRewardAdLoaded()
		{
			return false;
		}

		protected bool isRewardAdShowing = false;
		protected System.Action<int> rewardShowCallback;
		string rewardAdTag;

		public virtual void ShowRewardAd(System.Action<int> callback, string adTag)
		{
			rewardShowCallback = callback;
			rewardAdTag = adTag;
			isRewardAdShowing = true;
		}

		protected void OnRewardAdLoaded()
		{
			// The loaded event goes out only if this provider's short name is found in the reward
			// ad sort.
			if (AY_AdsMgr.GetRewardAdSort().Contains(adProviderShort)) {
				AY_EventDispatcher.Instance.Dispatch ("reward_ad_loaded");
			}
		}

		protected void OnRewardAdOpened()
		{
			AY_AdsUtils.RecordReardVideoAdShowed(adProvider, rewardAdTag);
		}

		protected void OnRewardAdClick()
		{
			AY_AdsUtils.RecordReardVideoAdClicked(adProvider, rewardAdTag);
		}

		public virtual void OnRewardAdComplete(int ret, AdsReward adsReward)
		{
			// A ret of 0 grants the reward set in appparams, for example reward_var "coin" with
			// rv_reward 5 gives ReceiveItem("coin", 5); a missing key or a count of 0 or less
			// grants nothing.
			if (ret == 0) {
				// give reward to user
				string appParamsItemKey = AY_Data.GetString ("appparams", "reward_var", string.Empty);
				if (!string.IsNullOrEmpty(appParamsItemKey)) {
					int rewardCount = AY_Data.GetInt ("appparams", "rv_reward", 0);
					if (rewardCount > 0) {
						AY_ItemMgr.ReceiveItem (appParamsItemKey, rewardCount);
					}
				}
			}
			LoadRewardAds ();
			AY_AdsUtils.SkipInterstitial ();
			isRewardAdShowing = false;
			AY_AdsUtils.RecordReardVideoClosed(adProvider, rewardAdTag, (ret == 0));
			// The callback runs at most once per show, because it is cleared right after.
			if (rewardShowCallback != null) {
				rewardShowCallback (ret);
			}
			rewardShowCallback = null;
		}

		public virtual bool IsRewardAdShowing()
		{
			return isRewardAdShowing;
		}

		//----------------------------------------
		// Interstitial Ads
		//----------------------------------------
		
		protected bool isInterstitialShowing = false;
		protected bool isInterstitialAlreadyShown = false;

		public virtual bool ShowInterstitial(string _adTag) {
			isInterstitialShowing = true;
			intersititialTag = _adTag;
			return false;
		}

		public virtual void RequestInterstitial() {
		}

		public virtual bool IsInterstitialShowing() {
			return isInterstitialShowing;
		}
			
		/// <summary>
		/// WaitForSecondsRealtime ignores timeScale; the shown flag is checked again after the
		/// wait, and the old listener is removed first so only one stays registered.
		/// </summary>
		IEnumerator AddAnyKeyCloseInterstitialAutomatic(float waitForTime)
		{
			yield return new WaitForSecondsRealtime(waitForTime);
			if(isInterstitialAlreadyShown) {
				AY_Helper.RemoveOnAnyKey(anyKeyActionId);
				anyKeyActionId = AY_Helper.AddOnAnyKey(CloseInterstitialAutomatic);
			}
		}
			
		public virtual void CloseInterstitialAutomatic()
		{
			// The guard makes later key presses harmless once the ad has already closed.
			if (isInterstitialAlreadyShown) {
				AY_GTA.TrackeventAdDebug ("close_inter_auto", adProvider, intersititialTag);
				AY_DebugForAY.LogFormat ("ads", "CloseInterstitialAutomatic {0} {1}", adProvider, intersititialTag);
				OnInterstitialClosed ();
			}
		}

		protected void OnInterstitialOpened() {
			isInterstitialAlreadyShown = true;
			AY_Helper.GetInstance ().StartCoroutine(AddAnyKeyCloseInterstitialAutomatic(3f));
			AY_AdsUtils.RecordScreenAdShowed(adProvider, intersititialTag);
			AY_DebugForAY.LogFormat("ads", "{0} OnInterstitialOpened event received", adProvider);
		}

		/// <summary>
		/// Removes the any-key listener, stores the close time in UTC seconds, requests the next
		/// ad, clears both flags, and only then dispatches "adinterstitial_hide".
		/// </summary>
		protected virtual void OnInterstitialClosed() {
			AY_DebugForAY.LogFormat("ads", "{0} OnInterstitialClosed event received", adProvider);
			AY_Helper.RemoveOnAnyKey (anyKeyActionId);
			AY_Data.SetInt ("sys", string.Format ("last_ad_{0}_time", ADTYPE_INTERSTITIAL), AY_Utils.GetUtcDtSec());
			RequestInterstitial();
			isInterstitialAlreadyShown = false;
			isInterstitialShowing = false;
			AY_EventDispatcher.Instance.Dispatch ("adinterstitial_hide", intersititialTag);
		}

		protected void OnInterstitialLeftApplication() {
			AY_AdsUtils.RecordScreenAdClicked(adProvider, intersititialTag);
			AY_DebugForAY.LogFormat("ads", "{0} OnInterstitialLeftApplication event received", adProvider);
		}
	}

	/// <summary>
	/// Event data for a reward: its type name and amount.
	/// </summary>
	public class AdsReward : System.EventArgs
	{
		public AdsReward(string type, double amount)
		{
			Type = type;
			Amount = amount;
		}

		public string Type { get; set; }

		public double Amount { get; set; }
	}

}
