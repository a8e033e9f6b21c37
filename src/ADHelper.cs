/*
 * Static helper: ShowADInterstitial waits 0.6 seconds through GameUtils.WaitForSecondsDo, then
 * requests the interstitial with the given tag and a null callback. OnAdBannerHide has the current
 * screen, if any, refit without the banner.
 */
using UnityEngine;

using SYVORIX.UIFrame;
using UnityEngine.Events;
using RalbeVex.Public;




#region ADHelper
public class ADHelper
{
    public static void Init()
    {
    }

    public static void ShowADInterstitial(string adTag = "default")
    {
        GameUtils.WaitForSecondsDo(0.6f, () =>
        {
            AY_AdsUtils.ShowADInterstitial(adTag, null);
        });
    }

    static void OnAdBannerHide()
    {
        AY_ScreenView curView = AY_ViewManager.main.GetCurrScreen();
        if (curView != null)
        {
            curView.FitAdBanner(false);
        }
    }
}
#endregion
