// Stand-in for the AppLovin SDK: every preload loads a blank ad; showing reports displayed then hidden. Events go as text messages to the listener object, one frame later, as the native plugin sends them.
using System.Collections.Generic;
using UnityEngine;

public static class AppLovin
{
    private static string listenerName;
    private static bool interstitialLoaded, rewardedLoaded;

    public static void SetUnityAdListener(string gameObjectName) => listenerName = gameObjectName;

    public static void SetSdkKey(string sdkKey) { }

    public static void InitializeSdk() { }

    public static void PreloadInterstitial()
    {
        interstitialLoaded = true;
        Send("LOADEDINTER");
    }

    public static bool HasPreloadedInterstitial() => interstitialLoaded;

    public static void ShowInterstitial()
    {
        if (!interstitialLoaded) return;
        interstitialLoaded = false;
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    public static void LoadRewardedInterstitial()
    {
        rewardedLoaded = true;
        Send("LOADEDREWARDED");
    }

    public static bool IsIncentInterstitialReady() => rewardedLoaded;

    /// <summary>The blank video plays to its end (not closed early); no reward is approved for it.</summary>
    public static void ShowRewardedInterstitial()
    {
        if (!rewardedLoaded) return;
        rewardedLoaded = false;
        Send("DISPLAYEDREWARDED");
        Send("VIDEOBEGAN");
        Send("VIDEOSTOPPED");
        Send("HIDDENREWARDED");
    }

    private static void Send(string adsEvent)
    {
        if (listenerName == null) return;
        AppLovinMessenger.Queue(listenerName, adsEvent);
    }

    /// <summary>Delivers the queued events on the next frame: SendMessage("onAppLovinEventReceived", event) to the listener object.</summary>
    private class AppLovinMessenger : MonoBehaviour
    {
        private static AppLovinMessenger instance;
        private readonly List<(string receiver, string adsEvent)> pending = new List<(string, string)>();

        public static void Queue(string receiver, string adsEvent)
        {
            if (instance == null) instance = new GameObject("AppLovinMessenger").AddComponent<AppLovinMessenger>();
            instance.pending.Add((receiver, adsEvent));
        }

        private void Update()
        {
            var messages = pending.ToArray();
            pending.Clear();
            foreach (var (receiver, adsEvent) in messages)
            {
                GameObject listener = GameObject.Find(receiver);
                if (listener != null) listener.SendMessage("onAppLovinEventReceived", adsEvent);
            }
        }
    }
}
