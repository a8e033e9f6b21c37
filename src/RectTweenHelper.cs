/*
 * Animates one RectTransform property through AY_Tween. The Vector2 overload of Tween drives a
 * whole vector, and the is_x overload drives a single component. Each call picks a setter closure
 * for the property and stores the current value in the shared static fromValue as the start. It
 * then passes both, with easing, time and delay, in a Hashtable to AY_Tween.ValueTo. LocalScale
 * requests branch to ScaleTween, which calls AY_Tween.ScaleTo instead. SetPivotStayY and SetPivotY
 * change the pivot directly, without a tween.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RectTweenHelper
{
    public static AY_Tween.EaseType normal;

    public static AY_Tween.EaseType special;

    /// <summary>
    /// This value is used whenever a caller passes a negative time, which the default of -1 does.
    /// </summary>
    public static float default_time = 0.2f;

    /// <summary>
    /// Every call shares this field and overwrites it. It only carries the start value from the
    /// switch into the Hashtable of the same call.
    /// </summary>
    public static Vector2 fromValue = Vector2.zero;

    public static void Tween(RectTransform tran, Vector2 to, RectTweenType type,float time = -1f, AY_Tween.EaseType easetype=AY_Tween.EaseType.linear, float delay = -1, string oncomplete_callback=null, GameObject oncomplete_target=null)
    {
        if (type == RectTweenType.LocalScale)
        {
            ScaleTween(tran,to, easetype, time, delay, oncomplete_callback, oncomplete_target);
            return;
        }

        // Each case pairs a closure that writes the tweened value back with the property's current
        // value as the start. A type outside these cases leaves action null, and fromValue keeps
        // whatever the previous call stored.
        Action<object> action = null;
        switch (type)
        {
            case RectTweenType.SizeDelta:
                action = UpdateSizedelta(tran);
                fromValue = tran.sizeDelta;
                break;
            case RectTweenType.AnchorPos:
                action = UpdateAnchorPos(tran);
                fromValue = tran.anchoredPosition;
                break;
            case RectTweenType.AnchorMax:
                action = UpdateAnchorMax(tran);
                fromValue = tran.anchorMax;
                break;
            case RectTweenType.AnchorMin:
                action = UpdateAnchorMin(tran);
                fromValue = tran.anchorMin;
                break;
            case RectTweenType.Pivot:
                action = UpdatePivot(tran);
                fromValue = tran.pivot;
                break;
        }

        // time falls back to default_time only when negative, so a time of 0 is kept. delay
        // becomes 0 when it is not positive. The closures cast their argument to Vector2, so from
        // and to here are Vector2 values.
        Hashtable configuration = AY_Tween.Hash(new object[]
                                                   {
                                                       "easetype", easetype,
                                                       "from", fromValue,
                                                       "to", to,
                                                       "time", (time >= 0) ? time : default_time,
                                                       "valuecallback", action,
                                                       "delay", delay > 0f ? delay : 0f
                                                   });

        // Completion entries are added only when supplied, so by default the Hashtable has no
        // oncomplete keys.
        if(!string.IsNullOrEmpty(oncomplete_callback))
            configuration.Add("oncomplete", oncomplete_callback);
        if(oncomplete_target != null)
            configuration.Add("oncompletetarget", oncomplete_target);
        AY_Tween.ValueTo(tran.gameObject, configuration);
    }


    public static void Tween(RectTransform tran,bool is_x, float to, RectTweenType type, float time = -1f, AY_Tween.EaseType easetype = AY_Tween.EaseType.linear, float delay = -1f, string oncomplete_callback = null, GameObject oncomplete_target = null)
    {
        // Scale requests never touch the setter closures or fromValue.
        if (type == RectTweenType.LocalScale)
        {
            ScaleTween(tran, is_x, to, easetype, time, delay, oncomplete_callback, oncomplete_target);
            return;
        }

        Action<object> action = null;
        switch (type)
        {
            case RectTweenType.SizeDelta:
                // The X and Y closures cast their argument to float and reread the other component
                // on every write, so only the chosen axis changes.
                action = is_x? UpdateSizedeltaX(tran):UpdateSizedeltaY(tran);
                fromValue = tran.sizeDelta;
                break;
            case RectTweenType.AnchorPos:
                action = is_x ? UpdateAnchorPosX(tran) : UpdateAnchorPosY(tran);
                fromValue = tran.anchoredPosition;
                break;
            case RectTweenType.AnchorMax:
                action = is_x ? UpdateAnchorMaxX(tran) : UpdateAnchorMaxY(tran);
                fromValue = tran.anchorMax;
                break;
            case RectTweenType.AnchorMin:
                action = is_x ? UpdateAnchorMinX(tran) : UpdateAnchorMinY(tran);
                fromValue = tran.anchorMin;
                break;
            case RectTweenType.Pivot:
                action = is_x ? UpdatePivotX(tran) : UpdatePivotY(tran);
                fromValue = tran.pivot;
                break;
        }

        Hashtable configuration = AY_Tween.Hash(new object[]
                                                   {
                                                       "easetype", easetype,
                                                       "from", is_x ? fromValue.x : fromValue.y,
                                                       "to", to,
                                                       "time", (time >= 0) ? time : default_time,
                                                       "valuecallback", action,
                                                       "delay", delay > 0f ? delay : 0f
                                                   });

        if (!string.IsNullOrEmpty(oncomplete_callback))
            configuration.Add("oncomplete", oncomplete_callback);
        if (oncomplete_target != null)
            configuration.Add("oncompletetarget", oncomplete_target);
        AY_Tween.ValueTo(tran.gameObject, configuration);
    }

    private static void ScaleTween(RectTransform tran, Vector2 to, AY_Tween.EaseType easetype = AY_Tween.EaseType.linear, float time=-1, float delay = -1f, string oncomplete_callback = null, GameObject oncomplete_target = null)
    {
        // The configuration and the ScaleTo call sit in a delegate given to
        // GameUtils.WaitForFramesDo with a count of 1. So tran.localScale.z is read when that
        // delegate runs, not when ScaleTween is called.
        GameUtils.WaitForFramesDo(1, () =>
          {
              Hashtable configuration =
              AY_Tween.Hash(
              "easetype", easetype,
                                                              "scale", new Vector3(to.x,to.y, tran.localScale.z),
                                                              "time", (time >= 0) ? time : default_time,
                                                              "delay", delay > 0f ? delay : 0f
                                                 );
              if(!string.IsNullOrEmpty(oncomplete_callback))
                  configuration.Add("oncomplete", oncomplete_callback);
              if(oncomplete_target != null)
                  configuration.Add("oncompletetarget", oncomplete_target);
              AY_Tween.ScaleTo(tran.gameObject, configuration);
          });
       
    }

    private static void ScaleTween(RectTransform tran, bool is_x, float to, AY_Tween.EaseType easetype = AY_Tween.EaseType.linear, float time = -1, float delay = -1f, string oncomplete_callback = null, GameObject oncomplete_target = null)
    {
        // Unlike the Vector2 version, this is built and started immediately. The untouched axis
        // and z are copied from the current localScale, so only one axis is scaled. Example:
        // localScale (1,1,1), is_x true and to 2 target (2,1,1).
        Hashtable configuration = AY_Tween.Hash(
                                                       "easetype", easetype,
                                                       "scale",is_x? new Vector3(to,tran.localScale.y,tran.localScale.z): new Vector3(tran.localScale.x, to, tran.localScale.z),
                                                       "time", (time >= 0) ? time : default_time,
                                                       "delay", delay > 0f ? delay : 0f
                                                        );
        if (!string.IsNullOrEmpty(oncomplete_callback))
            configuration.Add("oncomplete", oncomplete_callback);
        if (oncomplete_target != null)
            configuration.Add("oncompletetarget", oncomplete_target);
        AY_Tween.ScaleTo(tran.gameObject, configuration);
    }

    #region update tween value
    /// <summary>
    /// Each Update factory captures target in a closure used as the valuecallback. The whole-vector
    /// versions copy the incoming Vector2 into the property.
    /// </summary>
    static System.Action<object> UpdateSizedelta(RectTransform target)
    {
        return (a) =>
        {
            Vector2 vector = (Vector2)a;
            target.sizeDelta = new Vector2(vector.x, vector.y);
        }; ;
    }

    static System.Action<object> UpdateSizedeltaX(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.sizeDelta = new Vector2(value, target.sizeDelta.y);
        }; ;
    }


    static System.Action<object> UpdateSizedeltaY(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.sizeDelta = new Vector2(target.sizeDelta.x, value);
        }; ;
    }


    static System.Action<object> UpdateAnchorPos(RectTransform target)
    {
        return (a) =>
        {
            Vector2 vector = (Vector2)a;
            target.anchoredPosition = new Vector2(vector.x, vector.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorPosX(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchoredPosition = new Vector2(value, target.anchoredPosition.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorPosY(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchoredPosition = new Vector2(target.anchoredPosition.x, value);
        }; ;
    }

    static System.Action<object> UpdateAnchorMax(RectTransform target)
    {
        return (a) =>
        {
            Vector2 vector = (Vector2)a;
            target.anchorMax = new Vector2(vector.x, vector.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorMaxX(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchorMax = new Vector2(value, target.anchorMax.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorMaxY(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchorMax = new Vector2(target.anchorMax.x, value);
        }; ;
    }

    static System.Action<object> UpdateAnchorMin(RectTransform target)
    {
        return (a) =>
        {
            Vector2 vector = (Vector2)a;
            target.anchorMin = new Vector2(vector.x, vector.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorMinX(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchorMin = new Vector2(value,  target.anchorMin.y);
        }; ;
    }

    static System.Action<object> UpdateAnchorMinY(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.anchorMin = new Vector2(target.anchorMin.x, value);
        }; ;
    }

    static System.Action<object> UpdatePivot(RectTransform target)
    {
        return (a) =>
        {
            Vector2 vector = (Vector2)a;
            target.pivot = new Vector2(vector.x, vector.y);
        }; ;
    }

    static System.Action<object> UpdatePivotX(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.pivot =new Vector2(value, target.pivot.y);
        }; ;
    }

    static System.Action<object> UpdatePivotY(RectTransform target)
    {
        return (a) =>
        {
            float value = (float)a;
            target.pivot = new Vector2(target.pivot.x, value);
        }; ;
    }
    #endregion


    /// <summary>
    /// Moves the pivot and shifts anchoredPosition by sizeDelta.y times the pivot change. With
    /// vertically coincident anchors, sizeDelta.y is the height, so at unit scale and no rotation
    /// the rect stays where it was on screen. Example: height 100 and pivot y going from 0 to 1 add
    /// 100 to anchoredPosition.y.
    /// </summary>
    public static void SetPivotStayY(RectTransform tran ,float to_pivot_y)
    {
        float cur_pivot_y = tran.pivot.y;
        tran.pivot = new Vector2(tran.pivot.x, to_pivot_y);
        tran.anchoredPosition = tran.anchoredPosition + new Vector2(0, tran.sizeDelta.y * (to_pivot_y - cur_pivot_y));
    }

    /// <summary>
    /// Unlike SetPivotStayY, this leaves anchoredPosition as it is, so the rect shifts around the
    /// unchanged anchored point.
    /// </summary>
    public static void SetPivotY(RectTransform tran, float to_pivot_y)
    {
        tran.pivot = new Vector2(tran.pivot.x, to_pivot_y);
    }

}
