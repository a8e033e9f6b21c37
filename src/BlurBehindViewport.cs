/*
 * Calls BlurBehind.SetViewport before this camera renders and BlurBehind.ResetViewport after,
 * bracketing each of its renders.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Image Effects/Blur Behind Viewport")]
public class BlurBehindViewport : MonoBehaviour
{
    private void OnPreRender()
    {
        BlurBehind.SetViewport();
    }

    private void OnPostRender()
    {
        BlurBehind.ResetViewport();
    }

}
