/*
 * Extends the UI button with C# events for click, press, exit and enter. Each valid click records
 * tracking with the button and parent view names, briefly locks the view and plays a click sound.
 * A static SelectedButton holds the button currently pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RalbeVex.Private;

[RequireComponent(typeof(Image))]
public class AY_Button : Button
{
    public event System.Action OnBtnClick;
    public event System.Action OnBtnUp;
    public event System.Action OnBtnDown;
    public event System.Action OnBtnEnter;
    public event System.Action OnBtnExit;
    public bool Audio = true;

    public bool IgnoreBtnLock;

    public static AY_Button SelectedButton;

    /// <summary>
    /// Order after the checks: tracking, then the 0.3 second view lock unless IgnoreBtnLock is set,
    /// then the sound, then OnBtnClick. Both tracking and the lock use mView, so the button needs
    /// an AY_UIView parent.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        RalbeVex.Public.AY_GTA.TrackeventSetEventFrom(name, mView.name);

        if (!IgnoreBtnLock)
            mView.SetDisable(0.3f);

        if (Audio)
            RalbeVex.Public.AY_AudioMgr.PlaySound("OnButtonClick");

        SelectedButton = null;

        if (OnBtnClick != null)
        {
            OnBtnClick();
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        // Set on press and cleared on exit or click, so it names the button under a held pointer.
        SelectedButton = this;
        if (OnBtnDown != null)
        {
            OnBtnDown();
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        SelectedButton = null;
        if (OnBtnExit != null)
        {
            OnBtnExit();
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        if (!IsActive() || !IsInteractable())
        {
            return;
        }
        if (OnBtnEnter != null)
        {
            OnBtnEnter();
        }
    }

    SYVORIX.UIFrame.AY_UIView _mView;
    bool getView = false;
    /// <summary>
    /// getView makes the parent search run only once, even when it finds nothing, so a button later
    /// moved under another view keeps the first result.
    /// </summary>
    SYVORIX.UIFrame.AY_UIView mView
    {
        get
        {
            if (!getView)
            {
                getView = true;
                _mView = GetComponentInParent<SYVORIX.UIFrame.AY_UIView>();
            }
            return _mView;
        }
    }
    /// <summary>
    /// On resume, a button left in any non-normal state gets a synthetic pointer-up, so a press
    /// interrupted by the pause does not stay pressed.
    /// </summary>
    private void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            if (currentSelectionState != SelectionState.Normal && EventSystem.current != null)
            {
                PointerEventData ped = new PointerEventData(EventSystem.current);
                ExecuteEvents.Execute(gameObject, ped, ExecuteEvents.pointerUpHandler);
            }
        }
    }
}
