// Stand-in for UnityEngine.Camera, Canvas, ICanvasRaycastFilter and RectTransformUtility: keep their settings; nothing is rendered, screen points map 1:1 to world points.

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public bool orthographic { get; set; }
        public RenderTexture targetTexture { get; set; }

        public void Render() { }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
    }

    /// <summary>A component that decides whether a screen point hits it.</summary>
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point in the rect's local space (the screen point taken as a world point, the plane of the rect).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            return true;
        }
    }
}
