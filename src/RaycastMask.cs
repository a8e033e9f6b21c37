/*
 * Limits where clicks hit a UI image to a shape inside its rect, chosen by clickType and scaled by
 * validAreaPercent.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class RaycastMask : MonoBehaviour, ICanvasRaycastFilter
{
    public enum ClickAreaType
    {
        Circle,
        Hexa,
        Cross,
        Remove45Triangle
    }

    [Range( 0.0f, 1.0f )]
    public float validAreaPercent;
    public RaycastMask.ClickAreaType clickType;

    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        RectTransform self = (RectTransform)transform;
        Vector2 pos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)transform, sp, eventCamera, out pos);
        // Turns the local point into 0-to-1 across the rect: width 100, pivot 0.5 and local x -50
        // give 0.
        Vector2 p = new Vector2( (pos.x + self.pivot.x * self.rect.width) / self.rect.width, (pos.y + self.pivot.y * self.rect.height) / self.rect.height );

        switch(clickType)
        {
            case RaycastMask.ClickAreaType.Hexa:
                // The point is scaled up by 1 / percent, so the hexagon shrinks toward the
                // bottom-left corner. A value of 0 rejects every click.
                if (validAreaPercent > 0) { p.x /= validAreaPercent; p.y /= validAreaPercent; }
                else { return false; }
                if (p.x < 0.25f && p.y > 2 * p.x + 0.5f) return false;
                if (p.y < -2 * p.x + 0.5f) return false;
                if (p.x > 0.75f && p.y > -2 * p.x + 2.5f) return false;
                if (p.y < 2 * p.x - 1.5f) return false;
                break;
            case RaycastMask.ClickAreaType.Circle:
                // The radius is half of validAreaPercent in rect units. A value of 1 gives the
                // inscribed circle, or an ellipse on a non-square rect.
                if ((p.x - 0.5f) * (p.x - 0.5f) + (p.y - 0.5f) * (p.y - 0.5f) > validAreaPercent * validAreaPercent / 4f) return false;
                break;
            case RaycastMask.ClickAreaType.Cross:
                // A value of 0.5 gives bands from 0.25 to 0.75. A point is rejected only if it
                // lies outside the band on both axes.
                float leftBottom = (1 - validAreaPercent) / 2;
                float rightUp = leftBottom + validAreaPercent;
                if (p.x <= leftBottom || p.x >= rightUp)
                {
                    if (p.y <= leftBottom || p.y >= rightUp) return false;
                }
                break;
            case RaycastMask.ClickAreaType.Remove45Triangle:
                // Keeps points where |x + y - 1| and |y - x| are both at most validAreaPercent: a
                // square turned 45 degrees around the centre. A value of 1 keeps the whole rect.
                if (p.y < -p.x + 1 - validAreaPercent) return false;
                if (p.y > -p.x + 1 + validAreaPercent) return false;
                if (p.y > p.x + validAreaPercent) return false;
                if (p.y < p.x - validAreaPercent) return false;
                break;
        }

        return true;
    }
}
