using RalbeVex.Public;

namespace RalbeVex.Private
{
    /// <summary>
    /// The Chartboost provider ("c" in the mads / madrv sort strings). No Chartboost SDK is part of
    /// this build, so it never has an ad loaded: a show fails and AY_AdsMgr moves on to the next
    /// provider.
    /// </summary>
    public class AY_Chartboost : AY_BaseAds
    {
        public const string PROVIDER_CHARTBOOST = "c";

        public AY_Chartboost()
        {
            AY_DebugForAY.Log("ads", "AY_Chartboost");
        }

        public override string adProvider
        {
            get {
                return "chartboost";
            }
        }

        protected override string adProviderShort
        {
            get {
                return PROVIDER_CHARTBOOST;
            }
        }

        public override bool ShowInterstitial(string adTag)
        {
            AY_DebugForAY.Log("ads", "AY_Chartboost ShowInterstitial: no ad loaded");
            return false;
        }
    }
}
