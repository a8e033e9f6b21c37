/*
 * Loading overlay that lets the user cancel a load and records the cancellation for callers of
 * IsCancelled. The stop button cancels only once cancel_time seconds have passed since OnLoad, and
 * a cancel_time of 0 disables it. Android back cancels at once when allow_android_back_directly is
 * set and otherwise follows the same timeout.
 */
using System.Collections.Generic;

using SYVORIX.UIFrame;
using UnityEngine;

public class LoadingHud : AY_HudView {

    bool _cancelled;

    float start_loading_time;
    float cancel_time = 8f; 	//seconds

    bool allow_android_back_directly = true;

    public override void OnInit() {

        base.OnInit();

        AY_ViewUtil.TransformFullParent(rectTransform);

        BtnActions.Add("btn_StopLoading", TimeoutStopLoading);
        BtnActions.Add("btn_AndroidBack", ForAndroidBackStopLoading);

    }

    public override void OnLoad(object args) {

        base.OnLoad(args);
        // args must be a Dictionary<string, object> holding a boxed float and a boxed bool;
        // unboxing a double or an int here throws InvalidCastException.
        Dictionary<string, object> mArgs = (Dictionary<string, object>)args;
        cancel_time = (float)mArgs["cancel_time"];
        allow_android_back_directly = (bool)mArgs["allow_android_back_directly"];

        start_loading_time = Time.time;
        _cancelled = false;

    }

    public bool IsCancelled() {
        return _cancelled;
    }

    void TimeoutStopLoading() {
        // With cancel_time 8, a tap 5 seconds in is ignored and one 9 seconds in cancels.
        if (cancel_time == 0 || (Time.time - start_loading_time < cancel_time)) {
            return;
        }
        CancelLoading();
    }

    void ForAndroidBackStopLoading() {
        if (!allow_android_back_directly) {
            TimeoutStopLoading();
        } else {
            CancelLoading();
        }
    }

    void CancelLoading() {
        _cancelled = true;
        AY_ViewManager.SetLoadingHud(false);
        AY_ViewManager.main.SetEnable();
    }

}
