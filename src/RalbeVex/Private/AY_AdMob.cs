using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using System;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    public class AY_AdMob : AY_BaseAds
    {
		public const string KEY_ADMOB_TEST_MODE = "key_admob_test_mode";

		public const string PROVIDER_ADMOB = "a";

		public static AY_AdMob instance;

        private bool adBannerLoading;
        private float lastBannerRequestTime;
        private int bannerRequestTimeout = 120;
        private static string adBannerUnitId;
		private BannerView bannerView;

        private bool interstitialLoading;
		private float lastInterstitialRequestTime;
        private int interstitialRequestTimeout = 120;
        private int interstitialLoadFailCount = 0;
        private int interstitialLoadFailMaxCount = 5;
        private static string adInterstitialUnitId;
        private InterstitialAd interstitial;

        private static string adRewardBasedVideoUnitId;
        private RewardBasedVideoAd rewardBasedVideo;
        private int rewardVideoRet = 1;
        private AdsReward rewardVideoReward = null;

        public AY_AdMob(AdType _adType = AdType.Banner | AdType.Interstitial | AdType.RewardAd)
        {
            AY_DebugForAY.LogFormat("ads", "AY_AdMob");
			instance = this;
            supportAdType = _adType;
            if ((supportAdType & AdType.Banner) > 0)
            {
                adBannerUnitId = AY_Data.GetString("appparams","ad_admob_id");

            }
            if ((supportAdType & AdType.Interstitial) > 0)
            {
                adInterstitialUnitId = AY_Data.GetString("appparams","ad_admob_int_id");
                if (!AY_AdsUtils.IsRemoveAds()){
                    RequestInterstitial();
                }
            }

            if ((supportAdType & AdType.RewardAd) > 0)
			{
				adRewardBasedVideoUnitId = AY_Data.GetString("appparams","ad_admob_video_id");
                rewardBasedVideo = RewardBasedVideoAd.Instance;
				// Called when an ad request has successfully loaded.
				rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
				// Called when an ad request failed to load.
				rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
				// Called when an ad is shown.
				rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
				// Called when the ad starts to play.
				rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
				// Called when the user should be rewarded for watching a video.
				rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
				// Called when the ad is closed.
				rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
				// Called when the ad click caused the user to leave the application.
				rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

				// Load a video when the script starts.
                LoadRewardAds();
			}
		}

		public override string adProvider
		{
			get {
				return "admob";
			}
		}

		protected override string adProviderShort
		{
			get {
                return PROVIDER_ADMOB;
			}
		}

		public override bool bannerSupported
		{
			get {
				return true;
			}
		}

        public override bool ShowBanner(string adTag, bool isSlience)
        {
            base.ShowBanner(adTag, isSlience);
            if (IsBannerAlreadyShow())
            {
                AY_DebugForAY.Log("ads", "AY_AdMob ShowBanner: Already shown");
                return true;
            }
            if (adBannerLoading) {
                if (Time.time - lastBannerRequestTime < bannerRequestTimeout) {
                    AY_DebugForAY.Log("ads", "AY_AdMob ShowBanner: Loading");
                    if (null != bannerView) {
                        bannerView.Show();
                    }
                    return true;
                } else {
                    RequestBanner();
                }
            } else {
                if (null != bannerView) {
                    bannerView.Show();
                    OnBannerOpened();
                } else {
                    RequestBanner();
                }
            }
            return true;
        }

		public override void HideBanner(bool isSlience)
		{
			base.HideBanner (isSlience);
			if (null != bannerView) {
				bannerView.Hide ();
				OnBannerHided ();
			}
		}

        public override float GetBannerHeight(RectTransform destTransform)
        {
            float result = 0f;
            result = AY_Android.GetSmartBannerHeightPixel();

            int screenHeight = Screen.height;
            if (null != destTransform) {
                result = result * destTransform.sizeDelta.y / screenHeight;
            } else {
                if (null != AY_Utils.GetCanvasRoot()) {
                    result = result * AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().sizeDelta.y / screenHeight;
                }
            }
            return result;
        }

        public static void ResetBanner()
        {
            if (null != instance && null != instance.bannerView && instance.bannerView.isShown) {
                instance.bannerView.Hide();
                instance.bannerView.Show(); 
            }
        }

        public override void RefreshBanner()
        {
            if (null != bannerView && bannerView.isShown) {
                bannerView.LoadAd(createAdRequest());
            }
        }
        
        public static void HideBannerInternal()
        {
            if (null != instance && null != instance.bannerView && instance.bannerView.isShown) {
                instance.bannerView.Hide();
            }
        }

        public static void ShowBannerInternal()
        {
            if (null != instance && null != instance.bannerView && instance.bannerView.isShown) {
                instance.bannerView.Show();
            }
        }

        public override bool IsBannerAlreadyShow()
        {
            if (null != bannerView) {
                if (bannerView.isShown && !adBannerLoading) {
                    return true;
                }
            }
            return false; 
        }

        public override bool IsBannerShow()
        {
            if (null == bannerView) {
                return false;
            }
            return bannerView.isShown;
        }
        
        public bool IsBannerLoading()
        {
            return adBannerLoading; 
        }

        public override bool ShowInterstitial(string adTag)
        {
            if (null != interstitial && interstitial.IsLoaded()) {
                base.ShowInterstitial(adTag);
                interstitial.Show();
                return true;
            }
            RequestInterstitial();
            return false;
        }

        private void RequestBanner()
        {
            if ((supportAdType & AdType.Banner) <= 0) {
                return;
            }
            adBannerLoading = true;
            lastBannerRequestTime = Time.time;
            if (null != bannerView) {
                bannerView.Destroy();
                bannerView = null;
            }
            float screenWidthDp = Screen.width * 160 / Screen.dpi;

            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                screenWidthDp = Screen.width / AY_NativeInfo.GetScreenScale();
            }

            int adWidth = (int)(screenWidthDp);
            AdSize adSize = new AdSize(adWidth - 50, 50);
            bannerView = new BannerView(adBannerUnitId, adSize, AdPosition.Bottom);

            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += HandleBannerLoaded;
            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += HandleBannerFailedToLoad;
            // Called when an ad is clicked.
            bannerView.OnAdOpening += HandleBannerOpened;
            // Called when the user returned from the app after an ad click.
            bannerView.OnAdClosed += HandleBannerClosed;
            // Called when the ad click caused the user to leave the application.
            bannerView.OnAdLeavingApplication += HandleBannerLeftApplication;
            
            bannerView.LoadAd(createAdRequest());
        }

        public override void RequestInterstitial()
        {
            if ((supportAdType & AdType.Interstitial) <= 0) {
                return;
            }

            //load时间超过120秒，重新允许加载
            if (interstitialLoading && Time.time - lastInterstitialRequestTime < interstitialRequestTimeout) {
                AY_DebugForAY.LogWarning("ads", "AY_AdMob RequestInterstitial load busying!");
                return;
            }

            interstitialLoading = true;
            lastInterstitialRequestTime = Time.time;

            if (null != interstitial) {
                interstitial.Destroy();
                interstitial = null;
            }
            interstitial = new InterstitialAd(adInterstitialUnitId);

            // Called when an ad request has successfully loaded.
            interstitial.OnAdLoaded += HandleInterstitialLoaded;
            // Called when an ad request failed to load.
            interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
            // Called when an ad is shown.
            interstitial.OnAdOpening += HandleInterstitialOpened;
            // Called when the ad is closed.
            interstitial.OnAdClosed += HandleInterstitialClosed;
            // Called when the ad click caused the user to leave the application.
            interstitial.OnAdLeavingApplication += HandleInterstitialLeftApplication;

            interstitial.LoadAd(createAdRequest());
        }

        public override void LoadRewardAds()
        {
            if (!string.IsNullOrEmpty(adRewardBasedVideoUnitId)){
                rewardBasedVideo.LoadAd(createAdRequest(), adRewardBasedVideoUnitId);
            }
        }

        public override bool IsRewardAdLoaded()
        {
            if (null == rewardBasedVideo) {
                return false;
            }
            return rewardBasedVideo.IsLoaded();
        }

        public override void ShowRewardAd(Action<int> callback, string adTag)
        {
            if (null == rewardBasedVideo) {
                return;
            }
            base.ShowRewardAd(callback, adTag);
            rewardVideoRet = 1;
            rewardVideoReward = null;
            rewardBasedVideo.Show();
        }

        private static AdRequest createAdRequest()
        {
            AdRequest adRequest;
            if (AY_Data.GetInt("sys", KEY_ADMOB_TEST_MODE) > 0) {
                #if UNITY_EDITOR
                string admobDeviceId = "SIMULATOR";
                #else
                string admobDeviceId = AY_Android.GetAdmobDeviceId();
                #endif

                Debug.Log ("admobDeviceId: " + admobDeviceId);
                adRequest = new AdRequest.Builder().AddTestDevice(admobDeviceId).Build();
            } else {
                adRequest = new AdRequest.Builder().Build();
            }
            return adRequest;
        }

        #region Banner callback handlers

        void HandleBannerLoaded(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "AY_AdMob HandleAdLoaded event received.");
            AY_Helper.PerformWithDelayFrame(1, OnBannerLoaded);
        }

        void OnBannerLoaded()
        {
            if (adBannerLoading) {
                adBannerLoading = false;
                if (bannerView.isShown) {
                    OnBannerOpened();
                }
            }
        }

        void HandleBannerFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleFailedToReceiveAd event received with message: " + args.Message);
            if (adBannerLoading) {
                adBannerLoading = false;
                bannerView.Destroy();
                bannerView = null;
            }
        }

        static void HandleBannerOpened(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleAdOpened event received");
        }

        static void HandleBannerClosed(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleAdClosed event received");
        }

        void HandleBannerLeftApplication(object sender, EventArgs args)
        {
			OnBannerClicked ();
            AY_DebugForAY.Log("ads", "[Admob] HandleAdLeftApplication event received");
        }

        #endregion

        #region Interstitial callback handlers

        void HandleInterstitialLoaded(object sender, EventArgs args)
        {
            interstitialLoading = false;
            interstitialLoadFailCount = 0;

            AY_DebugForAY.Log("ads", "[Admob] AY_AdMob HandleInterstitialLoaded event received.");
        }

        void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            interstitialLoading = false;
            AY_DebugForAY.Log("ads", "[Admob] AY_AdMob HandleInterstitialFailedToLoad event received with message: " + args.Message);

            if (interstitialLoadFailCount < interstitialLoadFailMaxCount) {
                RequestInterstitial();
                interstitialLoadFailCount ++;
            }
        }

        void HandleInterstitialOpened(object sender, EventArgs args)
        {
            AY_Helper.PerformWithDelayFrame(1, OnInterstitialOpened);
        }

        void HandleInterstitialClosed(object sender, EventArgs args)
        {
            AY_Helper.PerformWithDelayFrame(1, OnInterstitialClosed);
        }

        void HandleInterstitialLeftApplication(object sender, EventArgs args)
        {
            AY_Helper.PerformWithDelayFrame(1, OnInterstitialLeftApplication);
        }

        // Ads callback handlers
        public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoLoaded event received.");

			AY_Helper.PerformWithEndOfFrame (() => {
				OnRewardAdLoaded();
			});
        }

        public static void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);
        }

        public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoOpened event received");
			AY_Helper.PerformWithEndOfFrame (() => {
				OnRewardAdOpened();
			});
        }

        public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoStarted event received");
        }

        public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoClosed event received");
			AY_Helper.PerformWithDelayFrame (1, () => {
				OnRewardAdComplete(rewardVideoRet, rewardVideoReward);
			});
        }

        public void HandleRewardBasedVideoRewarded(object sender, Reward args)
        {
            rewardVideoRet = 0;

            string type = args.Type;
            double amount = args.Amount;
            rewardVideoReward = new AdsReward(type, amount);
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoRewarded event received for " + amount.ToString() + " " + type);
        }

        public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
        {
            AY_DebugForAY.Log("ads", "[Admob] HandleRewardBasedVideoLeftApplication event received");
            AY_Helper.PerformWithEndOfFrame(() => {
                OnRewardAdClick();
            });
        }
        #endregion
    }
}
