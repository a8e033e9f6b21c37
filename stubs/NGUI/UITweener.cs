// Stand-in for NGUI's tweeners (UITweener, TweenAlpha, TweenPosition, TweenScale): each moves its value from `from` to `to` over frames after `delay`, shaped by animationCurve.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While enabled, each Update moves the tween's factor (0 = from, 1 = to) by Time.deltaTime / duration in its
/// direction, once its delay has passed, and applies from..to at animationCurve(factor). Style Once disables
/// the tween when the factor reaches its end.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once }

    public Style style = Style.Once;
    public AnimationCurve animationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
    public float duration = 1f;
    public float delay;

    private float factor;
    private bool forward = true;
    private bool started;
    private float delayLeft;

    public void PlayForward() => Play(true);

    public void PlayReverse() => Play(false);

    private void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    /// <summary>Back to the start of the current direction (applied at once); the delay counts again.</summary>
    public void ResetToBeginning()
    {
        started = false;
        factor = forward ? 0f : 1f;
        Sample(animationCurve.Evaluate(factor));
    }

    /// <summary>`from` becomes the current value.</summary>
    public abstract void SetStartToCurrentValue();

    /// <summary>Applies the value at curve value t (0 = from, 1 = to; may overshoot).</summary>
    protected abstract void Sample(float t);

    protected void Update()
    {
        if (!started)
        {
            started = true;
            delayLeft = delay;
        }
        float dt = Time.deltaTime;
        if (delayLeft > 0f)
        {
            delayLeft -= dt;
            if (delayLeft > 0f) return;
            dt = -delayLeft;
            delayLeft = 0f;
        }
        float step = duration > 0f ? dt / duration : 1f;
        factor = Mathf.Clamp01(factor + (forward ? step : -step));
        Sample(animationCurve.Evaluate(factor));
        if (style == Style.Once && factor == (forward ? 1f : 0f)) enabled = false;
    }
}

/// <summary>Fades the alpha of the UI Graphic (Image, Text...) on its object.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public override void SetStartToCurrentValue()
    {
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null) from = graphic.color.a;
    }

    protected override void Sample(float t)
    {
        Graphic graphic = GetComponent<Graphic>();
        if (graphic == null) return;
        Color color = graphic.color;
        color.a = from + (to - from) * t;
        graphic.color = color;
    }
}

/// <summary>Moves its transform's localPosition.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public override void SetStartToCurrentValue() => from = transform.localPosition;

    protected override void Sample(float t) => transform.localPosition = Vector3.LerpUnclamped(from, to, t);
}

/// <summary>Scales its transform's localScale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public override void SetStartToCurrentValue() => from = transform.localScale;

    protected override void Sample(float t) => transform.localScale = Vector3.LerpUnclamped(from, to, t);
}
