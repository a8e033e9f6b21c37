/// <summary>
/// Which RectTransform or transform property a rect tween animates.
/// </summary>
public enum RectTweenType
{
    SizeDelta,
    AnchorPos,
    LocalScale,
    AnchorMax,
    AnchorMin,
    Pivot
}
