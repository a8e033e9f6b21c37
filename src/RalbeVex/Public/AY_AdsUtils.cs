/*
 * A static front for ads that hands provider work to AY_AdsMgr and adds gating, counters,
 * analytics and game pausing. When the sys flag is_removeads is 1, no banner or interstitial is
 * shown. Interstitials are also refused inside a skip window and while another interstitial or
 * reward ad is up. Pausing is shared through a list of tags: the first tag saves the time scale
 * and mutes audio, and removing the last tag restores both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;
using RalbeVex.Private;

namespace RalbeVex.Public
{
    public class AY_AdsUtils
    {
        private const string logTag = "ads";

        /// <summary>
        /// Unscaled time before which interstitials are refused; the default of 0 allows them at
        /// once.
        /// </summary>
        private static float skipInterstitialUntil = 0f;

        /// <summary>
        /// Non-empty means timeScale is 0 and audio is muted under the ads tag.
        /// </summary>
        private static List<string> pauseTags = new List<string>();
        /// <summary>
        /// Set by the first PauseGame and restored by the last ResumeGame.
        /// </summary>
        private static float timeScaleBeforePause = 1f;

        public static void Init()
        {
            AY_AdsMgr.Init();
        }

        public static bool IsRemoveAds()
        {
            // Ads are removed only when the flag reads exactly 1.
            return AY_Data.GetInt("sys", "is_removeads", 0) == 1;
        }

        #region Banner
        public static void ShowADBanner(string adTag)
        {
            // Only showing is gated; HideADBanner can still take down a banner that is already up.
            if (IsRemoveAds()) {
                return;
            }
            AY_AdsMgr.ShowBanner(adTag);
        }

        public static void HideADBanner()
        {
            AY_AdsMgr.HideBanner();
        }

        public static bool IsADBannerShow()
        {
            return AY_AdsMgr.IsBannerShow();
        }

        public static bool IsADBannerAlreadyShow()
        {
            return AY_AdsMgr.IsBannerAlreadyShow();
        }

        public static float GetADBannerHeight()
        {
            return AY_AdsMgr.GetBannerHeight();
        }

        /// <summary>
        /// Whether the banner will be up once a view with this mode and this room below it is shown:
        /// the same rule as the view manager's banner update (show: shown when it fits; hide: hidden;
        /// careLess: stays as it is unless it no longer fits).
        /// </summary>
        public static bool IsADBannerWillShow(ADBannerMode mode, float maxHeight, string adTag)
        {
            // For example, a banner 50 high with only 40 of room gives false even in show mode.
            if (IsRemoveAds() || mode == ADBannerMode.hide || maxHeight < GetADBannerHeight()) {
                return false;
            }
            if (mode == ADBannerMode.show) {
                return true;
            }
            // In careLess mode, the banner keeps its present state.
            return IsADBannerShow();
        }

        public static void SetAdBannerBGSytle(AY_AdBannerBGStyle style)
        {
            AY_ADBannerBG.SetStyle(style);
        }
        #endregion

        #region Interstitial
        public static void ShowADInterstitial(string adTag, Action<bool> callback)
        {
            // Every refusal leaves this false, so the callback still runs and learns that no ad
            // was shown.
            bool isShown = false;
            if (IsRemoveAds()) {
                AY_DebugForAY.Log(logTag, "ShowADInterstitial: ads removed");
            } else if (Time.unscaledTime < skipInterstitialUntil) {
                AY_DebugForAY.Log(logTag, "ShowADInterstitial: skipped " + adTag);
            } else if (AY_AdsMgr.IsInterstitialShow() || AY_AdsMgr.IsRewardAdShow()) {
                AY_DebugForAY.Log(logTag, "ShowADInterstitial: an ad is showing");
            } else {
                isShown = AY_AdsMgr.ShowInterstitial(adTag);
            }
            if (callback != null) {
                callback(isShown);
            }
        }

        public static void ShowInterstitialOnScreen(string fromScreen, string toScreen)
        {
            if (string.IsNullOrEmpty(fromScreen)) {
                return;
            }
            // An empty fromScreen shows nothing; otherwise the destination screen's name is the ad
            // tag.
            ShowADInterstitial(toScreen, null);
        }

        public static void ShowInterstitialOnDialog(string dialogName, bool isOpen)
        {
            // Only the closing of a dialog triggers an interstitial, tagged with the dialog's
            // name.
            if (isOpen) {
                return;
            }
            ShowADInterstitial(dialogName, null);
        }

        // No interstitial for the next seconds (unscaled time).
        public static void SkipInterstitial(int seconds = 1)
        {
            // Max keeps a longer window already set: with 10 seconds left, SkipInterstitial(1)
            // does not shorten it.
            skipInterstitialUntil = Mathf.Max(skipInterstitialUntil, Time.unscaledTime + seconds);
        }
        #endregion

        #region Record
        public static void RecordScreenAdShowed(string adProvider, string adTag)
        {
            AddCount("screen_ad_showed_count");
            AY_GTA.TrackeventAdView("screen", adProvider, adTag, AY_AdsMgr.isLastInterstitialFailed);
        }

        public static void RecordScreenAdClicked(string adProvider, string adTag)
        {
            AddCount("screen_ad_clicked_count");
            AY_GTA.TrackeventAdClick("screen", adProvider, adTag, AY_AdsMgr.isLastInterstitialFailed);
        }

        public static void RecordReardVideoAdShowed(string adProvider, string adTag)
        {
            AddCount("reward_ad_showed_count");
            AY_GTA.TrackeventAdView("reward_video", adProvider, adTag, AY_AdsMgr.isLastRewardAdFailed);
        }

        public static void RecordReardVideoAdClicked(string adProvider, string adTag)
        {
            AddCount("reward_ad_clicked_count");
            AY_GTA.TrackeventAdClick("reward_video", adProvider, adTag, AY_AdsMgr.isLastRewardAdFailed);
        }

        public static void RecordReardVideoClosed(string adProvider, string adTag, bool rewardArrived)
        {
            AddCount("reward_ad_closed_count");
            // The closed counter grows on every close; the rewarded counter grows only when the
            // reward arrived.
            if (rewardArrived) {
                AddCount("reward_ad_rewarded_count");
            }
            AY_GTA.TrackeventAdClose("reward_video", adProvider, adTag, rewardArrived, AY_AdsMgr.isLastRewardAdFailed);
        }

        private static void AddCount(string key)
        {
            AY_Data.SetInt("sys", key, AY_Data.GetInt("sys", key) + 1, false);
        }
        #endregion

        #region Screen ads
        // A full-screen ad pauses the game (time and sound) until every tag that paused it resumes.
        public static void PauseGame(string tag)
        {
            // A repeated tag is ignored, so one ResumeGame undoes any number of pauses with that
            // tag.
            if (pauseTags.Contains(tag)) {
                return;
            }
            if (pauseTags.Count == 0) {
                // Saved only by the first tag; a later tag would otherwise save the 0 that is
                // already set.
                timeScaleBeforePause = Time.timeScale;
                Time.timeScale = 0f;
                AY_AudioMgr.SetAudioMute(logTag, true);
            }
            pauseTags.Add(tag);
        }

        public static void ResumeGame(string tag)
        {
            // A tag that is not pausing is ignored, so an extra resume cannot unpause a game that
            // other tags still hold.
            if (!pauseTags.Remove(tag)) {
                return;
            }
            if (pauseTags.Count == 0) {
                Time.timeScale = timeScaleBeforePause;
                AY_AudioMgr.SetAudioMute(logTag, false);
            }
        }

        public static void OpenAdUrl(JSONNode adData)
        {
            if (adData == null) {
                return;
            }
            Dictionary<string, string> data = new Dictionary<string, string>();
            // Each value is flattened to its string form for AY_Utils.OpenAdUrl.
            foreach (string key in adData.Keys) {
                data[key] = adData[key].Value;
            }
            AY_Utils.OpenAdUrl(data);
        }

        public static Sprite CreateSprite(byte[] bytes)
        {
            // The 1x1 size is only a start: LoadImage resizes the texture to the decoded image, so
            // the sprite covers the whole image and is pivoted at its centre.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(bytes);
            Rect spriteSize = new Rect(0, 0, texture.width, texture.height);
            return Sprite.Create(texture, spriteSize, new Vector2(0.5f, 0.5f));
        }
        #endregion
    }
}
