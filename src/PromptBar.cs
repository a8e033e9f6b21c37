/*
 * Animates a pop-up prompt bar. Open slides it in from an offset of its local position when hidden
 * while fading a CanvasGroup from 0 to 1. With auto close on, it schedules a close after a delay
 * once that fade finishes. Close fades the bar out and, after a fixed wait, puts it back at its
 * stored position and deactivates it. CloseNow does the same at once and stops a pending close.
 */
using UnityEngine;

/// <summary>
/// Prompt 頁內的冒出提示控制項。
/// </summary>
public class PromptBar : MonoBehaviour
{
    [SerializeField] private bool m_AutoClose = false;
    [SerializeField] private Vector2 m_MoveFrom = new Vector2( 0.0f, 50.0f );
    [SerializeField] private float m_OpenDuration = 0.3f;
    [SerializeField] private float m_CloseDuration = 0.2f;
    [SerializeField] private float m_AutoCloseDelay = 0.1f;

    private Coroutine coroutine;
    /// <summary>
    /// Captured on each Open of a hidden bar and restored by both closing paths.
    /// </summary>
    private Vector2 origPos;

    /// <summary>
    /// This method is named in the fade's oncomplete entry, so renaming it breaks auto close. It is
    /// skipped while a Close is already pending.
    /// </summary>
    private void OnOpenComplete()
    {
        if (m_AutoClose && coroutine == null )
        {
            StartCoroutine( CloseBar( m_AutoCloseDelay ) );
        }
    }

    public bool Open()
    {
        // A close or auto close still waiting would hide the bar just opened.
        StopAllCoroutines();
        coroutine = null;
        if (!gameObject.activeSelf)
        {
            origPos = gameObject.transform.localPosition;
        }
        gameObject.SetActive( true );
        gameObject.transform.localPosition = new Vector2( origPos.x + m_MoveFrom.x, origPos.y + m_MoveFrom.y );
        AY_Tween.MoveTo( gameObject, AY_Tween.Hash( "x", origPos.x, "y", origPos.y, "time", m_OpenDuration, "islocal", true, "easetype", AY_Tween.EaseType.easeOutSine ) );
        var canvasGroup = gameObject.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            // Added if missing so the fade has an alpha to drive.
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        canvasGroup.alpha = 0.0f;
        AY_Tween.UGUIFadeTo( gameObject, AY_Tween.Hash( "alpha", 1, "time", m_OpenDuration, "easetype", AY_Tween.EaseType.easeOutSine, "oncomplete", "OnOpenComplete" ) );

        return true;
    }

    public void Close()
    {
        if (gameObject.activeSelf)
        {
            coroutine = StartCoroutine( CloseBar( 0.0f ) );
        }
    }

    public void CloseNow()
    {
        if (coroutine != null)
        {
            StopCoroutine( coroutine );
            coroutine = null;
        }
        gameObject.transform.localPosition = origPos;
        gameObject.SetActive( false );
    }

    private System.Collections.IEnumerator CloseBar( float delay )
    {
        yield return new WaitForSeconds( delay );

        if (gameObject.activeSelf)
        {
            AY_Tween.UGUIFadeTo( gameObject, AY_Tween.Hash( "alpha", 0, "time", m_CloseDuration, "easetype", AY_Tween.EaseType.easeInSine ) );
            // A fixed wait, longer than the default 0.2 s fade, before the bar is hidden.
            yield return new WaitForSeconds( 0.35f );
            gameObject.transform.localPosition = origPos;
            gameObject.SetActive( false );
        }

        coroutine = null;
    }
}
