/*
 * Ad kinds with power-of-two values, so they can be combined as bits.
 */
namespace RalbeVex.Private
{
    public enum AdType
    {
        None = 0,
        Banner = 1,
        Interstitial = 2,
        RewardAd = 4
    }
}
