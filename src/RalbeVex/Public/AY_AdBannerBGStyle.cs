/*
 * Background drawn behind the ad banner: none, black or white.
 */
namespace RalbeVex.Public
{
    public enum AY_AdBannerBGStyle
    {
        None,
        Black,
        White
    }
}
