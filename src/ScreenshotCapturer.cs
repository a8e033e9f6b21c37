/*
 * Renders a UI object off screen into a texture. Init builds a hidden orthographic camera with a
 * 1×1 render texture and a screen-space-camera canvas bound to it. CaptureGameObject shows both
 * and starts a coroutine that parents the target, or a clone, under that canvas and resizes the
 * render texture if needed. The coroutine then renders, copies the pixels into a new Texture2D,
 * hands it to the callback and hides camera and canvas again. Init must run before any capture,
 * and every capture shares the one camera and render texture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotCapturer : MonoBehaviour
{
    [SerializeField] new private Camera camera;
    [SerializeField] private Canvas canvas;
    [SerializeField] private CanvasScaler canvasScaler;
    private static ScreenshotCapturer _instance;
    /// <summary>
    /// Looks the component up with FindObjectOfType and caches it; if none exists it stays null and
    /// the search repeats on the next access.
    /// </summary>
    public static ScreenshotCapturer instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ScreenshotCapturer>();
            }
            return _instance;
        }
    }

    private IEnumerator CaptureCoroutine(GameObject target, Vector2 size, TextureFormat textureFormat, bool instantiateTarget = false, System.Action<Texture2D> callback = null)
    {
        // store original state
        var beforeParent = target.transform.parent;
        var beforePos = target.transform.localPosition;
        var beforeScale = target.transform.localScale;
        var beforeActive = target.activeSelf;

        // move to canvas
        var captureGo = target;
        // With instantiateTarget the clone is captured and the original is left in place; the
        // restore step below puts the original back, or destroys the clone.
        if (instantiateTarget)
        {
            captureGo = Instantiate(target);
        }
        captureGo.transform.SetParent(canvas.transform);
        captureGo.transform.localPosition = Vector3.zero;
        captureGo.transform.localScale = Vector3.one;
        captureGo.SetActive(true);

        // update render texture
        if (camera.targetTexture == null ||
            camera.targetTexture.width != (int)size.x ||
            camera.targetTexture.height != (int)size.y)
        {
            // Recreated only when the size differs; size (512.7, 256) gives a 512×256 texture. The
            // old texture is destroyed and an extra frame passes before the capture.
            var oldrt = camera.targetTexture;
            var rt = new RenderTexture((int)size.x, (int)size.y, 24, RenderTextureFormat.ARGB32);
            rt.Create();
            camera.targetTexture = rt;
            if (oldrt != null)
            {
                Destroy(oldrt);
            }
            yield return new WaitForEndOfFrame();
        }

        // capture
        yield return new WaitForEndOfFrame();
        // ReadPixels reads from RenderTexture.active, so the camera texture is made active for the
        // copy and the previous target is put back afterwards.
        var beforeRt = RenderTexture.active;
        var camTexture = camera.targetTexture;
        RenderTexture.active = camTexture;
        // The camera clears depth only, so this clear to transparent gives the capture its empty
        // background.
        GL.Clear(true, true, Color.clear);
        camera.Render();
        var texture2D = new Texture2D(camTexture.width, camTexture.height, textureFormat, false);
        texture2D.ReadPixels(new Rect(0, 0, camTexture.width, camTexture.height), 0, 0);
        texture2D.Apply();
        RenderTexture.active = beforeRt;

        // restore target
        if (!instantiateTarget)
        {
            captureGo.transform.SetParent(beforeParent);
            captureGo.transform.localPosition = beforePos;
            captureGo.transform.localScale = beforeScale;
            captureGo.SetActive(beforeActive);
        }
        else
        {
            Destroy(captureGo);
        }

        // exec callback
        if (callback != null)
        {
            callback(texture2D);
        }

        // hide
        camera.gameObject.SetActive(false);
        canvas.gameObject.SetActive(false);
    }

    public void CaptureGameObject(GameObject target, Vector2 size, bool instantiateTarget = false, System.Action<Texture2D> callback = null)
    {
        camera.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);
        StartCoroutine(CaptureCoroutine(target, size, TextureFormat.ARGB32, instantiateTarget, callback));
    }

    public void CaptureGameObject(GameObject target, Vector2 size, TextureFormat textureFormat, bool instantiateTarget = false, System.Action<Texture2D> callback = null)
    {
        camera.gameObject.SetActive(true);
        canvas.gameObject.SetActive(true);
        StartCoroutine(CaptureCoroutine(target, size, textureFormat, instantiateTarget, callback));
    }

    public void Init()
    {
        // clear children
        while (transform.childCount > 0)
        {
            // DestroyImmediate is needed because Destroy waits until the frame ends, leaving
            // childCount unchanged so the loop would never finish.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }

        // create camera
        var cameraGo = new GameObject("Camera");
        cameraGo.transform.SetParent(transform);
        cameraGo.transform.localScale = Vector3.one;
        // Placed 10000 units to the side, away from other scene content.
        cameraGo.transform.localPosition = new Vector3(-10000f, 0f, 0f);
        camera = cameraGo.AddComponent<Camera>();
        camera.clearFlags = CameraClearFlags.Depth;
        camera.orthographic = true;
        var rt = new RenderTexture(1, 1, 24, RenderTextureFormat.ARGB32);
        rt.Create();
        camera.targetTexture = rt;

        // create canvas
        var canvasGo = new GameObject("Canvas");
        canvasGo.transform.SetParent(transform);
        canvas = canvasGo.AddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        // Puts the canvas 10 units in front of the capture camera.
        canvas.planeDistance = 10;
        canvas.worldCamera = camera;
        canvasScaler = canvasGo.AddComponent<CanvasScaler>();

        // hide
        cameraGo.SetActive(false);
        canvasGo.SetActive(false);
    }
}
