/*
 * Routes ad requests from game code to a fixed set of provider objects held in a static map keyed
 * by one-character provider codes. A provider order comes from stored "sort" strings, where each
 * character is one of those codes. Interstitial and reward calls walk these strings round-robin
 * with counters until one provider succeeds. Banner calls go to a single current provider and are
 * gated by per-source show/hide votes. Init must run first: it fills the map, hooks the
 * pause/resume callback and resets the daily interstitial counter.
 */
using UnityEngine;
using System.Collections;
using System;
using RalbeVex.Public;
using System.Collections.Generic;

namespace RalbeVex.Private
{
    public class AY_AdsMgr
    {
        /// <summary>
        /// Kept in stored data rather than a field, so the interstitial rotation position survives
        /// restarts; CheckTodayOpen sets it back to 0 on the first launch of each new local day.
        /// </summary>
        private static int showInterstitialCount {
            get {
                return AY_Data.GetInt("sys", "show_interstitial_count");
            }
            set {
                AY_Data.SetInt("sys", "show_interstitial_count", value, false);
            }
        }

        #region private Fields
        /// <summary>
        /// Keys are the single-character provider codes that make up the sort strings, so each
        /// character of a sort string looks up one entry here.
        /// </summary>
        private static Dictionary<string, AY_BaseAds> adsMap = new Dictionary<string, AY_BaseAds>();
        /// <summary>
        /// In-memory only, so the reward rotation starts again from the first character of the sort
        /// string on every launch.
        /// </summary>
        private static int showRewardAdCount = 0;
        private static string currentBannerProvider;

        /// <summary>
        /// One entry per controlSource; a banner is shown only while no source has last voted
        /// false.
        /// </summary>
        private static Dictionary<string, bool> adBannerShowMgr = new Dictionary<string, bool>();

        /// <summary>
        /// Cached after the first non-empty read and never cleared here, so later changes to the
        /// stored sort are not picked up during the run.
        /// </summary>
        private static string interstitialAdSort;
        public static bool isLastInterstitialFailed = false;

        private static string rewardAdSort;
        public static bool isLastRewardAdFailed = false;
        #endregion

        /// <summary>
        /// Calling this twice would make AddAds throw, because Dictionary.Add rejects keys that are
        /// already present.
        /// </summary>
        public static void Init()
        {
            AddAds();
			AY_Helper.AddOnSystem (OnSystem);
            CheckTodayOpen();
        }

        private static void AddAds()
        {
            adsMap.Add(AY_AdMob.PROVIDER_ADMOB, new AY_AdMob());
            adsMap.Add(AY_AppLovin.PROVIDER_APPLOVIN, new AY_AppLovin());
            adsMap.Add(AY_Chartboost.PROVIDER_CHARTBOOST, new AY_Chartboost());
        }

		/// <summary>
		/// pauseStatus false is the resume case; pausing does nothing here.
		/// </summary>
		private static void OnSystem(bool pauseStatus)
        {
			if (!pauseStatus) {
                // 回来后60秒刷新插屏
                if (!AY_AdsUtils.IsRemoveAds()) {
				    // A static class cannot run coroutines itself, so the coroutine is hosted on
				    // the AY_Helper instance; each resume starts a fresh one.
				    AY_Helper.GetInstance().StartCoroutine(RefreshInterstitial());
                }

                // 回来后刷新激励视频
                RefreshRewardAd();
			}
		}

        //每60秒缓存一个插屏
        private static IEnumerator RefreshInterstitial()
        {
            // Waits 60 seconds before each provider, so with providers a and b, a is requested at
            // 60 s and b at 120 s after resume; a provider whose interstitial is on screen is
            // skipped.
            foreach (string adProvider in GetInterstitialList()) {
                yield return new WaitForSeconds(60f);
                if (adsMap.ContainsKey(adProvider)) {
                    if (!adsMap[adProvider].IsInterstitialShowing()) {
                        adsMap[adProvider].RequestInterstitial();
                    }
                }
            }
        }

        public static void RefreshRewardAd()
        {
            foreach (string adProvider in GetRewardAdList()) {
                if (adsMap.ContainsKey(adProvider)) {
                    // Loads only when nothing is ready and nothing is playing, so a loaded or
                    // visible reward ad is not replaced.
                    if (!adsMap[adProvider].IsRewardAdLoaded() && !adsMap[adProvider].IsRewardAdShowing()) {
                        adsMap[adProvider].LoadRewardAds();
                    }
                }
            }
        }

        private static void CheckTodayOpen()
        {
            string DateFormat = "yyyy-MM-dd";

            string lastOpenDate = AY_Data.GetString("sys", "ay_last_open_date");
            // Compares local-date strings; a missing or different date (first launch or a new day)
            // zeroes the interstitial rotation counter.
            if (string.IsNullOrEmpty(lastOpenDate) || lastOpenDate != DateTime.Now.ToString(DateFormat)) {
                AY_Data.SetInt("sys", "show_interstitial_count", 0, false);
            }

            AY_Data.SetString("sys", "ay_last_open_date", DateTime.Now.ToString(DateFormat), false);
        }

        public static void ResetOrientation()
        {
            // The stored value is clamped to 1..5 before the cast; for example 0 becomes 1 and 7
            // becomes 5.
            int orientation = AY_Data.GetInt("appcfg", "orientation_type");
            if (orientation <= 0)
                orientation = 1;
            if (orientation > 5)
                orientation = 5;
            Screen.orientation = (ScreenOrientation)orientation;
            AY_DebugForAY.Log("ads", "Reset orientation: " + Screen.orientation);
        }


        #region Banner
        /// <summary>
        /// Nothing in this class assigns another provider, so in practice banners always go to the
        /// AdMob entry.
        /// </summary>
        private static string GetCurrentBannerProvider()
        {
            if (string.IsNullOrEmpty(currentBannerProvider)) {
                //默认是admob做Banner，所以为空 也用这个值;
                currentBannerProvider = AY_AdMob.PROVIDER_ADMOB;
            }
            return currentBannerProvider;
        }

        public static bool ShowBanner(string adTag, string controlSource = "game", bool isSlience = false)
        {
            // The caller's vote is recorded before the check; after HideBanner("shop"),
            // ShowBanner("x", "game") leaves {game:true, shop:false} and returns false without
            // showing anything.
            adBannerShowMgr[controlSource] = true;
            if(adBannerShowMgr.ContainsValue(false))
            {
                return false;
            }

            return ShowBannerInternal(GetCurrentBannerProvider(), adTag, isSlience);

        }

        private static bool ShowBannerInternal(string adProvider, string adTag, bool isSlience)
        {
            if (!adsMap.ContainsKey(adProvider)) {
                return false;
            }

            return adsMap[adProvider].ShowBanner(adTag, isSlience);
        }

        public static void HideBanner(string controlSource = "game", bool isSlience = false)
        {
            // Hides at once, whatever the other sources have voted.
            adBannerShowMgr[controlSource] = false;
            HideBannerInternal(GetCurrentBannerProvider(), isSlience);
        }

        private static void HideBannerInternal(string adProvider, bool isSlience)
        {
            if (!adsMap.ContainsKey(adProvider)) {
                return;
            }
            adsMap[adProvider].HideBanner(isSlience);
        }

        public static void RefreshBanner()
        {
            string adProvider = GetCurrentBannerProvider();
            if (adsMap.ContainsKey(adProvider)) {
                //只有admob做Banner的应用也会调用
                adsMap[adProvider].RefreshBanner();
            }
        }

        public static bool IsBannerShow()
        {
            return IsBannerShow (GetCurrentBannerProvider ());
        }

        public static bool IsBannerShow(string adProvider)
        {
            if (!adsMap.ContainsKey(adProvider)) {
                return false;
            }
            return adsMap[adProvider].IsBannerShow();
        }

        public static bool IsBannerAlreadyShow()
        {
            return IsBannerAlreadyShow (GetCurrentBannerProvider ());
        }

        public static bool IsBannerAlreadyShow(string adProvider)
        {
            if (!adsMap.ContainsKey(adProvider)) {
                return false;
            }
            return adsMap[adProvider].IsBannerAlreadyShow();
        }

        /// <summary>
        /// Falls back to 100 when the provider is not registered; the provider's float height is
        /// truncated to int.
        /// </summary>
        public static int GetBannerHeight(RectTransform destTransform = null)
        {
            if (!adsMap.ContainsKey(GetCurrentBannerProvider())) {
                return 100;
            }
            return (int)adsMap[GetCurrentBannerProvider()].GetBannerHeight(destTransform);
        }

        /// <summary>
        /// Always targets AdMob directly, not the current banner provider.
        /// </summary>
        public static void ResetBanner()
        {
            AY_AdMob.ResetBanner();
        }
        #endregion

        #region Interstitial
        /// <summary>
        /// Trace with sort "aab" and a stored count of 4: 4%3=1 picks 'a', then count 5 picks 'b',
        /// then count 6 picks 'a'. The loop stops after sort.Length attempts, duplicates included.
        /// Every attempt advances the stored counter, even a failed one.
        /// </summary>
        public static bool ShowInterstitial(string adTag)
        {
            isLastInterstitialFailed = false;

            string interstitialSort = GetInterstitialSort();
            if (!string.IsNullOrEmpty(interstitialSort) && interstitialSort.Length > 0) {
                List<string> adProviders = new List<string>();
                while (adProviders.Count < interstitialSort.Length) {
                    string adProvider = interstitialSort[showInterstitialCount % interstitialSort.Length].ToString();
                    showInterstitialCount ++;

                    if (ShowInterstitial(adProvider, adTag)) {
                        AY_DebugForAY.Log("ads", "ShowInterstitial success:" + adProvider);
                        return true;
                    } else {
                        // Stays true once any attempt fails, even if a later provider in the same
                        // call succeeds.
                        isLastInterstitialFailed = true;
                        AY_DebugForAY.Log("ads", "ShowInterstitial failed:" + adProvider);
                        adProviders.Add(adProvider);
                    }
                }
            }

            // Reached when the sort is empty or every attempt failed; the whole sort string is
            // sent with the miss event.
            AY_GTA.TrackeventAdMiss("screen", interstitialSort);
            return false;
        }

        public static bool ShowInterstitial(string adProvider, string adTag)
        {
            if (!adsMap.ContainsKey(adProvider))
                return false;
            return adsMap[adProvider].ShowInterstitial(adTag);
        }

        public static bool IsInterstitialShow(string adProvider)
        {
            if (adsMap.ContainsKey(adProvider))
                return adsMap[adProvider].IsInterstitialShowing();
            return false;
        }

        public static bool IsInterstitialShow()
        {
            foreach (KeyValuePair<string, AY_BaseAds> kv in adsMap) {
                if (kv.Value.IsInterstitialShowing()) 
                    return true;
            }

            return false;
        }

        /// <summary>
        /// 得到所有的插屏广告列表
        /// </summary>
        /// <returns> listt</returns>
        public static List<string> GetInterstitialList()
        {
            string interstitialSort = GetInterstitialSort();
            List<string> providers = new List<string>();

            // Removes duplicate codes but keeps first-appearance order, so "aba" gives ["a", "b"].
            for (int i = 0; i < interstitialSort.Length; i++) {
                if (!providers.Contains(interstitialSort[i].ToString())) {
                    providers.Add(interstitialSort[i].ToString());
                }
            }

            return providers;
        }

        public static string GetInterstitialSort()
        {
            if (string.IsNullOrEmpty(interstitialAdSort)) {
                // The debug key takes precedence; the app parameter is read only when the debug
                // value is empty.
                interstitialAdSort = AY_Data.GetString("sys", "debug_mads");
            }
            if (string.IsNullOrEmpty(interstitialAdSort)) {
                interstitialAdSort = AY_Data.GetString("appparams", "mads");
            }
            return interstitialAdSort;
        }
        #endregion

        #region RewardAd

        /// <summary>
        /// Same rotation as ShowInterstitial, but it uses the in-memory showRewardAdCount. Argument
        /// order is adTag, callback, unlike the per-provider overload.
        /// </summary>
        public static bool ShowRewardAd(string adTag, Action<int> callback)
        {
            isLastRewardAdFailed = false;

            // This local hides the static field of the same name; the static cache is filled
            // inside GetRewardAdSort.
            string rewardAdSort = GetRewardAdSort();
            if (!string.IsNullOrEmpty(rewardAdSort) && rewardAdSort.Length > 0) {
                List<string> adProviders = new List<string>();
                while (adProviders.Count < rewardAdSort.Length) {
                    string adProvider = rewardAdSort[showRewardAdCount % rewardAdSort.Length].ToString();
                    showRewardAdCount ++;

                    if (ShowRewardAd(adProvider, adTag, callback)) {
                        AY_DebugForAY.Log("ads", "ShowRewardAd success:" + adProvider);
                        return true;
                    } else {
                        isLastRewardAdFailed = true;
                        AY_DebugForAY.Log("ads", "ShowRewardAd failed:" + adProvider);
                        adProviders.Add(adProvider);
                    }
                }
            }

            AY_GTA.TrackeventAdMiss("reward_video", rewardAdSort);
            return false;
        }

        public static bool ShowRewardAd(string adProvider, string adTag, Action<int> callback)
        {
            if (!adsMap.ContainsKey(adProvider)) {
                return false;
            }
            AY_BaseAds adInstance = adsMap[adProvider];
            // A provider without a loaded ad is asked to load one and reports failure, so the
            // caller moves on to the next code in the sort.
            if (adInstance.IsRewardAdLoaded()) {
                adInstance.ShowRewardAd(callback, adTag);
                return true;
            } else {
                adInstance.LoadRewardAds();
                return false;
            }
        }

        public static bool IsRewardAdShow()
        {
            foreach (KeyValuePair<string, AY_BaseAds> kv in adsMap) {
                if (kv.Value.IsRewardAdShowing()) 
                    return true;
            }

            return false;
        }

        public static bool IsRewardAdAvaliable()
        {
            // True as soon as any provider named in the reward sort has a loaded ad, whatever its
            // position in the rotation.
            foreach (string provider in GetRewardAdList()) {
                if (adsMap.ContainsKey(provider) && adsMap[provider].IsRewardAdLoaded()) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 得到所有的激励视频列表
        /// </summary>
        /// <returns> listt</returns>
        public static List<string> GetRewardAdList()
        {
            string rewardAdSort = GetRewardAdSort();
            List<string> providers = new List<string>();

            for (int i = 0; i < rewardAdSort.Length; i++) {
                if (!providers.Contains(rewardAdSort[i].ToString())) {
                    providers.Add(rewardAdSort[i].ToString());
                }
            }

            return providers;
        }

        public static string GetRewardAdSort()
        {
            // Same caching and debug-first lookup as GetInterstitialSort, using the reward-video
            // keys.
            if (string.IsNullOrEmpty(rewardAdSort)) {
                rewardAdSort = AY_Data.GetString("sys", "debug_madrv");
            }
            if (string.IsNullOrEmpty(rewardAdSort)) {
                rewardAdSort = AY_Data.GetString("appparams", "madrv");
            }
            return rewardAdSort;
        }
        #endregion
    }
}
