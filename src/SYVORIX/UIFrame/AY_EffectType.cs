/*
 * Transition effects for views: none, fades, zooms, entries from an edge, exits to an edge (each
 * with or without a fade) and slides. Values count from 0, so inserting a member shifts every
 * stored number after it.
 */
namespace SYVORIX.UIFrame
{
    public enum AY_EffectType
    {
        None,
        FadeIn,
        FadeOut,
        ZoomOut,
        ZoomIn,
        ZoomOutFadeOut,
        ZoomInFadeIn,
        FromRight,
        FromLeft,
        FromTop,
        FromBottom,
        FromRightFadeIn,
        FromLeftFadeIn,
        FromTopFadeIn,
        FromBottomFadeIn,
        ToRight,
        ToLeft,
        ToTop,
        ToBottom,
        ToRightFadeOut,
        ToLeftFadeOut,
        ToTopFadeOut,
        ToBottomFadeOut,
        SlideToLeft,
        SlideToRight,
        SlideToBottom,
        SlideToTop
    }
}
