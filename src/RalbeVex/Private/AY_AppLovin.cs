/*
 * Drives one ad network for full-screen and rewarded video ads. Construction reads a configured
 * key, starts the SDK and preloads both kinds of ad, and the base class receives the resulting
 * lifecycle calls. The SDK reports back as text messages to a persistent listener object, which
 * routes each message by the currentAdType set just before a show. Interstitial loads are tracked
 * with a busy flag and a timestamp, while rewarded outcomes are gathered as a list of events and
 * settled only after the ad is hidden.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    public class AY_AppLovin : AY_BaseAds
    {
        public const string PROVIDER_APPLOVIN = "l";

        public static AY_AppLovin instance;

        AY_AppLovinListener listener = null;

        public int currentAdType;

        public const int AD_TYPE_INTERSTITIAL = 1;
        public const int AD_TYPE_REWARD_AD = 2;

        /// <summary>
        /// When the configured key is empty nothing is created or started, so the listener and its
        /// static instance stay null.
        /// </summary>
        public AY_AppLovin() : base()
        {
            instance = this;

            string applovinId = AY_Data.GetString("appparams", "ad_applovin_id", string.Empty);
            if (!string.IsNullOrEmpty(applovinId))
            {
                if (listener == null)
                {
                    listener = new GameObject("AY_AppLovinListener", typeof(AY_AppLovinListener)).GetComponent<AY_AppLovinListener>();
                }
                // The listener's object name is given to the SDK as the receiver of its event
                // messages, so this happens before the SDK is started.
                AppLovin.SetUnityAdListener(listener.name);
                AppLovin.SetSdkKey(applovinId);
                AppLovin.InitializeSdk();

                // Interstitials are preloaded only when ads are not removed; rewarded ads are
                // always loaded below.
                if(!AY_AdsUtils.IsRemoveAds())
                {
                    RequestInterstitial();
                }


                AppLovin.LoadRewardedInterstitial();
            }
        }


        #region internal adNetwork callback

        /// <summary>
        /// A click counts as leaving the app only while an interstitial is the current ad type;
        /// otherwise it is ignored here.
        /// </summary>
        public void OnInterstitialClick()
        {
            if (currentAdType == AD_TYPE_INTERSTITIAL)
                OnInterstitialLeftApplication();
        }


        /// <summary>
        /// interstitialLoading blocks duplicate preloads and hasInterstitial records a confirmed
        /// load. The timestamp and the timeout, in seconds of Time.time, let a stuck load be
        /// retried.
        /// </summary>
        bool interstitialLoading = false;
        bool hasInterstitial = false;
        float lastInterstitialRequestTime = 0;
        int interstitialRequestTimeout = 120;

        /// <summary>
        /// A request is refused only while a load is pending and started under 120 seconds ago. For
        /// example, a request at 10 with no reply blocks a call at 100 but allows one at 131. Each
        /// accepted request clears hasInterstitial until a load-success event arrives.
        /// </summary>
        public override void RequestInterstitial()
        {
            if (interstitialLoading && Time.time - lastInterstitialRequestTime < interstitialRequestTimeout)
            {
                AY_DebugForAY.LogWarning("ads", "AY_AppLovin RequestInterstitial load busying!");
                return;
            }

            interstitialLoading = true;
            hasInterstitial = false;
            lastInterstitialRequestTime = Time.time;

            AppLovin.PreloadInterstitial();
        }


        /// <summary>
        /// The type is set before the availability check, so later events are routed as
        /// interstitial ones even when the show fails. Both the local flag and the SDK's check must
        /// agree; otherwise a new preload is requested and false is returned.
        /// </summary>
        public override bool ShowInterstitial(string adTag)
        {
            currentAdType = AD_TYPE_INTERSTITIAL;

            if (hasInterstitial && AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                base.ShowInterstitial(adTag);
                return true;
            }
            else
            {
                RequestInterstitial();
                return false;
            }
        }

        public void OnInterstitialLoadSuccess()
        {
            interstitialLoading = false;
            hasInterstitial = true;
        }

        /// <summary>
        /// Clearing the loading flag lets the next RequestInterstitial go through at once instead
        /// of waiting out the timeout; hasInterstitial stays false.
        /// </summary>
        public void OnInterstitialLoadFailed()
        {
            interstitialLoading = false;
        }


        public override void LoadRewardAds()
        {
            AppLovin.LoadRewardedInterstitial();
        }

        public override bool IsRewardAdLoaded()
        {
            return AppLovin.IsIncentInterstitialReady();
        }

        /// <summary>
        /// Events from an earlier rewarded show are discarded, and the type is set before showing
        /// so that every event of this show is collected.
        /// </summary>
        public override void ShowRewardAd(Action<int> callback, string adTag)
        {
            base.ShowRewardAd(callback, adTag);

            AY_AppLovinListener.ClearRewardEventList();

            currentAdType = AD_TYPE_REWARD_AD;
            AppLovin.ShowRewardedInterstitial();
        }
        #endregion

        public override string adProvider
        {
            get { return "applovin"; }
        }

        protected override string adProviderShort
        {
            get { return PROVIDER_APPLOVIN; }
        }

        /// <summary>
        /// Receives SDK event messages. Only the first instance survives; a later one destroys its
        /// own component.
        /// </summary>
        private class AY_AppLovinListener : MonoBehaviour
        {
            public const string unityReceiver = "AY_AppLovinListener";

            static AY_AppLovinListener instance;


            void Awake()
            {
                if (instance != null)
                {
                    Destroy(this);
                }
                else
                {
                    instance = this;

                    this.name = unityReceiver;
                    DontDestroyOnLoad(gameObject);
                }
            }

            #region monobehavior
            void OnApplicationPause(bool pauseStatus)
            {
            }
            #endregion

            #region event

            /// <summary>
            /// Tags are matched with Contains, so they may appear anywhere in a message, with extra
            /// fields after them.
            /// </summary>
            const string EVENT_DISPLAYED_REWARDED = "DISPLAYEDREWARDED";
            const string EVENT_USER_CLOSED_EARLY = "USERCLOSEDEARLY";
            const string EVENT_REWARD_APPROVED_INFO = "REWARDAPPROVEDINFO";
            const string EVENT_LOADED_REWARDED = "LOADEDREWARDED";
            const string EVENT_CLICKED = "CLICKED";
            const string EVENT_VIDEO_BEGAN = "VIDEOBEGAN";
            const string EVENT_VIDEO_STOPPED = "VIDEOSTOPPED";
            const string EVENT_HIDDEN_REWARDED = "HIDDENREWARDED";

            const string EVENT_LOADED_INTER = "LOADEDINTER";
            const string EVENT_LOAD_INTER_FAILED = "LOADINTERFAILED";
            const string EVENT_DISPLAYED_INTER = "DISPLAYEDINTER";
            const string EVENT_HIDDEN_INTER = "HIDDENINTER";



            /// <summary>
            /// Every event received while a rewarded ad is current, in arrival order; it is cleared
            /// at the start of each rewarded show.
            /// </summary>
            List<string> rewardEventList = new List<string>();

            /// <summary>
            /// Waits 0.3 seconds of real time, unaffected by Time.timeScale, so events arriving
            /// just after the hide are included. For example, REWARDAPPROVEDINFO|5|coins with no
            /// early close gives ret 0 and a reward of 5 coins. An early close gives ret 1, and no
            /// approval leaves adsReward null. A later approval overwrites an earlier one.
            /// </summary>
            IEnumerator DealWithRewardEventList()
            {
                yield return new WaitForSecondsRealtime(0.3f);


                int ret = 1;
                AdsReward adsReward = null;
                bool closeEarly = false;

                foreach (var adsEvent in rewardEventList)
                {
                    if (adsEvent.Contains(EVENT_REWARD_APPROVED_INFO))
                    {
                        char[] splitter = { '|' };
                        var eventFields = adsEvent.Split(splitter);
                        if (eventFields.Length >= 3)
                        {
                            double amount = double.Parse(eventFields[1], System.Globalization.CultureInfo.InvariantCulture);
                            string currency = eventFields[2];

                            adsReward = new AdsReward(currency, amount);
                        }
                    }
                    else if (adsEvent.Contains(EVENT_USER_CLOSED_EARLY))
                    {
                        closeEarly = true;
                    }
                }



                if (!closeEarly)
                    ret = 0;

                AY_AppLovin.instance.OnRewardAdComplete(ret, adsReward);
            }

            /// <summary>
            /// The hidden event is itself added before settlement starts; a second hidden event
            /// would start a second settlement over the same list.
            /// </summary>
            void DealAppLovinEventForRewardAd(string adsEvent)
            {
                rewardEventList.Add(adsEvent);

                if (adsEvent.Contains(EVENT_HIDDEN_REWARDED))
                {
                    StartCoroutine(DealWithRewardEventList());
                }
            }

            public static void ClearRewardEventList()
            {
                instance.rewardEventList.Clear();
            }

            /// <summary>
            /// Closing is reported only while IsInterstitialShowing is true; hidden events at other
            /// times are ignored.
            /// </summary>
            void DealAppLovinEventForInterstitial(string adsEvent)
            {
                if (adsEvent.Contains(EVENT_HIDDEN_INTER))
                {
                    if(AY_AppLovin.instance.IsInterstitialShowing())
                    {
                       AY_AppLovin.instance.OnInterstitialClosed();
                    }
                }
            }

            /// <summary>
            /// Type-specific handling runs first, then one general case is chosen in order: a click
            /// goes to the current type, otherwise interstitial load, load failure, display,
            /// rewarded display or rewarded load. Load events are handled whatever the current
            /// type, which is 0 before any show.
            /// </summary>
            void onAppLovinEventReceived(string adsEvent)
            {
                Debug.LogFormat("onAppLovinEventReceived: {0}", adsEvent);
                if (AY_AppLovin.instance.currentAdType == AD_TYPE_REWARD_AD)
                {
                    DealAppLovinEventForRewardAd(adsEvent);
                }
                else if (AY_AppLovin.instance.currentAdType == AD_TYPE_INTERSTITIAL)
                {
                    DealAppLovinEventForInterstitial(adsEvent);
                }

                if (adsEvent.Contains(EVENT_CLICKED))
                {
                    if (AY_AppLovin.instance.currentAdType == AD_TYPE_INTERSTITIAL)
                    {
                        AY_AppLovin.instance.OnInterstitialClick();
                    }
                    else if (AY_AppLovin.instance.currentAdType == AD_TYPE_REWARD_AD)
                    {
                        AY_AppLovin.instance.OnRewardAdClick();
                    }
                }
                else if (adsEvent.Contains(EVENT_LOADED_INTER))
                {
                    AY_AppLovin.instance.OnInterstitialLoadSuccess();
                }
                else if (adsEvent.Contains(EVENT_LOAD_INTER_FAILED))
                {
                    AY_AppLovin.instance.OnInterstitialLoadFailed();
                }
                else if (adsEvent.Contains(EVENT_DISPLAYED_INTER))
                {
                    AY_AppLovin.instance.OnInterstitialOpened();
                }
                else if (adsEvent.Contains(EVENT_DISPLAYED_REWARDED))
                {
                    AY_AppLovin.instance.OnRewardAdOpened();
                }
                else if (adsEvent.Contains(EVENT_LOADED_REWARDED))
                {
                    AY_AppLovin.instance.OnRewardAdLoaded();
                }
            }
            #endregion
        }
    }
}
