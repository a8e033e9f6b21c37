// Stand-in for the Google Mobile Ads SDK (AdMob): every request loads a blank ad at once; showing raises opened then closed; nothing is drawn and no reward is given.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition { Bottom }

    public class AdSize
    {
        public AdSize(int width, int height) { }
    }

    public class AdRequest
    {
        private AdRequest() { }

        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }

        /// <summary>True while the banner is on screen: from its load or Show until Hide or Destroy.</summary>
        public bool isShown { get; private set; }

        public void LoadAd(AdRequest request)
        {
            isShown = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show() => isShown = true;
        public void Hide() => isShown = false;
        public void Destroy() => isShown = false;
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        /// <summary>A loaded ad is shown once: opened, then closed.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy() => loaded = false;
    }

    public class RewardBasedVideoAd
    {
        private bool loaded;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        private RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        /// <summary>A loaded blank video is shown once: opened, started, closed; it carries no reward.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
