/*
 * Tween component with an iTween-shaped static API. Each call adds one AY_Tween to the target
 * GameObject; it waits "delay" seconds, runs over "time" seconds in Update with the chosen ease,
 * calls "oncomplete" by method name and then removes itself. The *From calls set the object to the
 * given values at once and tween back to where it was. Hash also serves as a plain Hashtable builder.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each launch does its work in a fixed order. Setup reads the cleaned hash as soon as the
/// component is added. The first Update calls TweenStart once the delay has passed, and it reads
/// the start values at that moment. Each later Update moves the target along the ease.
/// TweenComplete snaps it to the end, destroys the component and sends "oncomplete".
/// </summary>
public class AY_Tween : MonoBehaviour
{
    /// <summary>
    /// Read only when "easetype" holds one of these values. An AnimationCurve under that key takes
    /// precedence, and anything else, such as a name string, leaves linear.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInSine,
        easeOutSine,
        easeInCubic,
        easeOutBack
    }

    /// <summary>
    /// Move, Scale and Rotate share one Vector3 path through GetVector, SetVector and TargetVector;
    /// the other kinds have their own fields.
    /// </summary>
    enum TweenKind
    {
        Move,
        Scale,
        Rotate,
        Color,
        Fade,
        Value
    }

    /// <summary>
    /// Used when the hash has no "time", so a tween without one lasts one second.
    /// </summary>
    const float defaultTime = 1f;

    TweenKind kind;
    /// <summary>
    /// The lower-cased copy from CleanArgs. It is read again at start, on every step and at
    /// completion, so the keys must stay as cleaned.
    /// </summary>
    Hashtable args;
    float time;
    float delay;
    /// <summary>
    /// Seconds waited so far, compared against delay until the tween starts.
    /// </summary>
    float delayTime;
    /// <summary>
    /// Seconds since the tween started moving. Progress is runningTime / time.
    /// </summary>
    float runningTime;
    EaseType easeType = EaseType.linear;
    AnimationCurve easeCurve;
    bool isLocal;
    bool started;
    /// <summary>
    /// Set on completion and on a replaced tween, so that tween's Update returns at once during the
    /// rest of the frame before Destroy removes it.
    /// </summary>
    bool finished;

    /// <summary>
    /// True after a From call: the end was captured in Setup as the object's original value, so
    /// TweenStart must not work it out from the hash again.
    /// </summary>
    bool hasEnd;
    Vector3 startVector;
    Vector3 endVector;
    Color startColor;
    Color endColor;
    float startFloat;
    float endFloat;
    /// <summary>
    /// Picks the Vector2 or float path for Value tweens, decided by the type of "from".
    /// </summary>
    bool valueIsVector2;

    CanvasGroup canvasGroup;
    Graphic graphic;

    #region static API

    /// <summary>
    /// Builds a table from key, value pairs, e.g. Hash("x", 2, "time", 0.5f) gives {x: 2, time:
    /// 0.5}. An odd count logs an error and returns null. A repeated key makes Hashtable.Add throw.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("AY_Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Move, false);
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Move, true);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Scale, false);
    }

    public static void ScaleFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Scale, true);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Rotate, false);
    }

    public static void RotateFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Rotate, true);
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Color, false);
    }

    public static void ColorFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Color, true);
    }

    /// <summary>
    /// Fades the CanvasGroup of the target (one is added if missing) to "alpha".
    /// </summary>
    public static void UGUIFadeTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Fade, false);
    }

    public static void UGUIFadeFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Fade, true);
    }

    /// <summary>
    /// Tweens "from" to "to" (floats or Vector2s) and hands each step to "onupdate" (by method name)
    /// and to "valuecallback" (System.Action&lt;object&gt;).
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, TweenKind.Value, false);
    }

    /// <summary>
    /// Setup runs right away, so a From call moves the object in the same frame. Update only starts
    /// from the next frame. args must not be null, because CleanArgs enumerates it.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, TweenKind kind, bool from)
    {
        AY_Tween tween = target.AddComponent<AY_Tween>();
        tween.Setup(kind, CleanArgs(args), from);
    }

    // Keys are matched in lower case ("isLocal" is "islocal"); "easytype" is read as "easetype".
    static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable cleaned = new Hashtable();
        foreach (DictionaryEntry entry in args)
        {
            string key = entry.Key.ToString().ToLower();
            // An "easytype" entry is dropped when the table also has a literal "easetype" key, so
            // the correct spelling takes precedence.
            if (key == "easytype")
            {
                if (args.ContainsKey("easetype"))
                {
                    continue;
                }
                key = "easetype";
            }
            // Assignment rather than Add, so keys that differ only in case do not throw: the one
            // enumerated last wins.
            cleaned[key] = entry.Value;
        }
        return cleaned;
    }

    #endregion

    void Setup(TweenKind kind, Hashtable args, bool from)
    {
        this.kind = kind;
        this.args = args;
        // A "time" of zero or less makes the tween finish on its first running frame, because the
        // runningTime >= time check comes before any division.
        time = args.Contains("time") ? ToFloat(args["time"]) : defaultTime;
        delay = args.Contains("delay") ? ToFloat(args["delay"]) : 0f;
        isLocal = args.Contains("islocal") && Convert.ToBoolean(args["islocal"]);
        // A Hashtable returns null for a missing key, so without "easetype" neither branch runs
        // and the ease stays linear.
        if (args["easetype"] is AnimationCurve)
        {
            easeCurve = (AnimationCurve)args["easetype"];
        }
        else if (args["easetype"] is EaseType)
        {
            easeType = (EaseType)args["easetype"];
        }

        if (kind == TweenKind.Fade)
        {
            // Fade tweens need a CanvasGroup before a From call reads its alpha, so one is added
            // here if the object has none.
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
            {
                canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }
        else if (kind == TweenKind.Color)
        {
            // May be null. In that case a Color tween changes nothing but still waits, completes
            // and sends "oncomplete".
            graphic = GetComponent<Graphic>();
        }

        if (from)
        {
            // Jump to the given values now and tween back to the current ones.
            if (kind == TweenKind.Fade)
            {
                endFloat = canvasGroup.alpha;
                canvasGroup.alpha = TargetAlpha(endFloat);
            }
            else if (kind == TweenKind.Color)
            {
                if (graphic != null)
                {
                    endColor = graphic.color;
                    graphic.color = TargetColor(endColor);
                }
            }
            else
            {
                endVector = GetVector();
                SetVector(TargetVector(endVector));
            }
            // Setup sets this for every From call, including a Color tween whose graphic was null.
            hasEnd = true;
        }
    }

    void TweenStart()
    {
        started = true;
        if (kind != TweenKind.Value)
        {
            // A newer tween of the same kind replaces a running one on the same object.
            AY_Tween[] tweens = GetComponents<AY_Tween>();
            // Only started tweens are stopped. One of the same kind still in its delay survives,
            // and it replaces this tween when it starts later. Value tweens skip this step, so
            // several can run at once.
            for (int i = 0; i < tweens.Length; i++)
            {
                if (tweens[i] != this && tweens[i].kind == kind && tweens[i].started && !tweens[i].finished)
                {
                    tweens[i].finished = true;
                    tweens[i].enabled = false;
                    Destroy(tweens[i]);
                }
            }
        }

        switch (kind)
        {
            case TweenKind.Fade:
                // The start is read now, not at launch, so any change made to the alpha during the
                // delay becomes the starting point.
                startFloat = canvasGroup.alpha;
                if (!hasEnd)
                {
                    endFloat = TargetAlpha(startFloat);
                }
                break;
            case TweenKind.Color:
                if (graphic != null)
                {
                    startColor = graphic.color;
                    if (!hasEnd)
                    {
                        endColor = TargetColor(startColor);
                    }
                }
                break;
            case TweenKind.Value:
                // "from" and "to" are read only here. A missing one goes through Convert.ToSingle
                // as 0 on the float path.
                valueIsVector2 = args["from"] is Vector2;
                if (valueIsVector2)
                {
                    startVector = (Vector2)args["from"];
                    // A Vector2 becomes a Vector3 with z of 0. Apply uses only x and y.
                    endVector = (Vector2)args["to"];
                }
                else
                {
                    startFloat = ToFloat(args["from"]);
                    endFloat = ToFloat(args["to"]);
                }
                break;
            default:
                startVector = GetVector();
                if (!hasEnd)
                {
                    endVector = TargetVector(startVector);
                }
                // For example, a start of 350 and a target of 10 give an end of 370. The rotation
                // turns 20 degrees forward instead of 340 back.
                if (kind == TweenKind.Rotate)
                {
                    // Turn the short way round on each axis.
                    endVector = new Vector3(
                        startVector.x + ShortAngle(startVector.x, endVector.x),
                        startVector.y + ShortAngle(startVector.y, endVector.y),
                        startVector.z + ShortAngle(startVector.z, endVector.z));
                }
                break;
        }
    }

    void Update()
    {
        if (finished)
        {
            return;
        }
        if (!started)
        {
            if (delayTime < delay)
            {
                // The tween starts in the frame its delay ends and moves from the next one.
                delayTime += Time.deltaTime;
                if (delayTime >= delay)
                {
                    TweenStart();
                }
                return;
            }
            // With no delay, the tween starts and takes its first step in the same Update.
            TweenStart();
        }

        runningTime += Time.deltaTime;
        // At 0.02 s a frame, a 0.5 s tween completes on about its 25th running frame, landing on
        // the exact end instead of a partial step.
        if (runningTime >= time)
        {
            TweenComplete();
        }
        else
        {
            Apply(Ease(runningTime / time));
        }
    }

    void TweenComplete()
    {
        finished = true;
        // The last step uses the curve's value at 1 when a curve is set, so a curve that does not
        // end at 1 leaves the object where the curve puts it.
        Apply(easeCurve != null ? easeCurve.Evaluate(1f) : 1f);
        // Unity destroys the component only at the end of the frame, so args and gameObject are
        // still usable for the message below.
        Destroy(this);

        if (args.Contains("oncomplete"))
        {
            GameObject target = args["oncompletetarget"] as GameObject;
            if (target == null)
            {
                target = gameObject;
            }
            // The message goes to "oncompletetarget" when that is a GameObject, otherwise to this
            // object. "oncompleteparams" is null when absent, and a missing receiver is silently
            // ignored.
            target.SendMessage(args["oncomplete"].ToString(), args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// percent is not clamped, so an overshooting ease goes past the end. For example, easeOutBack
    /// at 0.8 gives about 1.046, or 4.6% beyond it.
    /// </summary>
    void Apply(float percent)
    {
        switch (kind)
        {
            case TweenKind.Fade:
                canvasGroup.alpha = startFloat + (endFloat - startFloat) * percent;
                break;
            case TweenKind.Color:
                if (graphic != null)
                {
                    graphic.color = new Color(
                        startColor.r + (endColor.r - startColor.r) * percent,
                        startColor.g + (endColor.g - startColor.g) * percent,
                        startColor.b + (endColor.b - startColor.b) * percent,
                        startColor.a + (endColor.a - startColor.a) * percent);
                }
                break;
            case TweenKind.Value:
                object value;
                if (valueIsVector2)
                {
                    value = new Vector2(
                        startVector.x + (endVector.x - startVector.x) * percent,
                        startVector.y + (endVector.y - startVector.y) * percent);
                }
                else
                {
                    value = startFloat + (endFloat - startFloat) * percent;
                }
                if (args.Contains("onupdate"))
                {
                    // "onupdate" is sent only to the tweened object itself, not to
                    // "oncompletetarget".
                    gameObject.SendMessage(args["onupdate"].ToString(), value, SendMessageOptions.DontRequireReceiver);
                }
                Action<object> callback = args["valuecallback"] as Action<object>;
                if (callback != null)
                {
                    callback(value);
                }
                break;
            default:
                SetVector(startVector + (endVector - startVector) * percent);
                break;
        }
    }

    #region values

    /// <summary>
    /// Rotation is read as Euler angles. isLocal chooses between the local and world position or
    /// rotation, and scale is always local.
    /// </summary>
    Vector3 GetVector()
    {
        switch (kind)
        {
            case TweenKind.Move:
                return isLocal ? transform.localPosition : transform.position;
            case TweenKind.Scale:
                return transform.localScale;
            default:
                return isLocal ? transform.localEulerAngles : transform.eulerAngles;
        }
    }

    void SetVector(Vector3 value)
    {
        switch (kind)
        {
            case TweenKind.Move:
                if (isLocal)
                {
                    transform.localPosition = value;
                }
                else
                {
                    transform.position = value;
                }
                break;
            case TweenKind.Scale:
                transform.localScale = value;
                break;
            default:
                if (isLocal)
                {
                    transform.localEulerAngles = value;
                }
                else
                {
                    transform.eulerAngles = value;
                }
                break;
        }
    }

    // The vector given by the hash: "position"/"scale"/"rotation", or x, y, z over the current one.
    Vector3 TargetVector(Vector3 current)
    {
        // A whole "position", "scale" or "rotation" value takes precedence over x, y and z.
        // Otherwise only the given axes change, e.g. current (1, 2, 3) with x = 5 gives (5, 2, 3).
        string vectorKey = kind == TweenKind.Move ? "position" : (kind == TweenKind.Scale ? "scale" : "rotation");
        if (args.Contains(vectorKey))
        {
            return ToVector3(args[vectorKey]);
        }
        Vector3 target = current;
        if (args.Contains("x"))
        {
            target.x = ToFloat(args["x"]);
        }
        if (args.Contains("y"))
        {
            target.y = ToFloat(args["y"]);
        }
        if (args.Contains("z"))
        {
            target.z = ToFloat(args["z"]);
        }
        return target;
    }

    /// <summary>
    /// Without "alpha" the target is the current alpha, so the fade has nothing to change.
    /// </summary>
    float TargetAlpha(float current)
    {
        return args.Contains("alpha") ? ToFloat(args["alpha"]) : current;
    }

    /// <summary>
    /// Channels override "color" one by one, and "alpha" is applied after "a", so it wins when both
    /// are given.
    /// </summary>
    Color TargetColor(Color current)
    {
        Color target = args.Contains("color") ? (Color)args["color"] : current;
        if (args.Contains("r"))
        {
            target.r = ToFloat(args["r"]);
        }
        if (args.Contains("g"))
        {
            target.g = ToFloat(args["g"]);
        }
        if (args.Contains("b"))
        {
            target.b = ToFloat(args["b"]);
        }
        if (args.Contains("a"))
        {
            target.a = ToFloat(args["a"]);
        }
        if (args.Contains("alpha"))
        {
            target.a = ToFloat(args["alpha"]);
        }
        return target;
    }

    static float ToFloat(object value)
    {
        // Accepts any IConvertible, so ints, doubles and floats in the hash all work.
        return Convert.ToSingle(value);
    }

    static Vector3 ToVector3(object value)
    {
        // Only Vector2 and Vector3 are accepted; any other boxed type throws InvalidCastException.
        if (value is Vector2)
        {
            return (Vector2)value;
        }
        return (Vector3)value;
    }

    static float ShortAngle(float from, float to)
    {
        // C#'s % keeps the sign of the dividend. The two corrections bring the result into -180 to
        // 180, e.g. (10 - 350) % 360 = -340, which becomes 20.
        float delta = (to - from) % 360f;
        if (delta > 180f)
        {
            delta -= 360f;
        }
        else if (delta < -180f)
        {
            delta += 360f;
        }
        return delta;
    }

    #endregion

    #region easing (Robert Penner's equations, on 0..1)

    /// <summary>
    /// Maps progress from 0 to 1 onto the eased fraction, e.g. 0.5 gives 0.125 for easeInCubic and
    /// about 0.293 for easeInSine. A curve set in Setup replaces the named ease entirely.
    /// </summary>
    float Ease(float t)
    {
        if (easeCurve != null)
        {
            return easeCurve.Evaluate(t);
        }
        switch (easeType)
        {
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI / 2f);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutBack:
                float s = 1.70158f;
                t -= 1f;
                return t * t * ((s + 1f) * t + s) + 1f;
            default:
                return t;
        }
    }

    #endregion
}
