/*
 * Converts anchor positions inside a rectangle into offsets in size units. An offset is (target
 * anchor minus base anchor) multiplied componentwise by the size. The Position2D overload first
 * maps one of nine named points to its normalized anchor. Then, like the Vector2 overload, it
 * passes that difference to the two-argument form.
 */
using UnityEngine;


public class MathUtils2D
{
    

    /// <summary>
    /// 根据baseAnchor的对标位置及偏移量计算出偏移量
    /// </summary>
    public static Vector2 AnchorConvert(Vector2 size, Vector2 baseAnchor, Position2D target)
    {
        Vector2 convert;
        // Each case subtracts baseAnchor from the named point's normalized coordinates (left or
        // down is 0, middle is 0.5, right or up is 1). Example: size (200,100), baseAnchor
        // (0.5,0.5) and UpRight give convert (0.5,0.5) and a result of (100,50).
        switch (target)
        {
            case Position2D.DownLeft:
                convert = new Vector2(-baseAnchor.x, -baseAnchor.y);
                break;
            case Position2D.DownMiddle:
                convert = new Vector2(0.5f - baseAnchor.x, -baseAnchor.y);
                break;
            case Position2D.DownRight:
                convert = new Vector2(1f - baseAnchor.x, -baseAnchor.y);
                break;
            case Position2D.MiddleLeft:
                convert = new Vector2(-baseAnchor.x, 0.5f - baseAnchor.y);
                break;
            case Position2D.Middle:
                convert = new Vector2(0.5f - baseAnchor.x, 0.5f - baseAnchor.y);
                break;
            case Position2D.MiddleRight:
                convert = new Vector2(1f - baseAnchor.x, 0.5f - baseAnchor.y);
                break;
            case Position2D.UpLeft:
                convert = new Vector2(-baseAnchor.x, 1f - baseAnchor.y);
                break;
            case Position2D.UpMiddle:
                convert = new Vector2(0.5f - baseAnchor.x, 1f - baseAnchor.y);
                break;
            case Position2D.UpRight:
                convert = new Vector2(1f - baseAnchor.x, 1f - baseAnchor.y);
                break;
            default:
                // Any value not listed yields a zero offset.
                convert = new Vector2();
                break;
        }
        return AnchorConvert(size, convert);
    }

    public static Vector2 AnchorConvert(Vector2 size, Vector2 baseAnchor, Vector2 targetAnchor)
    {
        Vector2 convert = new Vector2(targetAnchor.x - baseAnchor.x, targetAnchor.y - baseAnchor.y);
        return AnchorConvert(size, convert);
    }

    public static Vector2 AnchorConvert(Vector2 size, Vector2 convert)
    {
        return new Vector2(size.x * convert.x, size.y * convert.y);
    }
}
