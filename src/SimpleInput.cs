/*
 * Text input field backed by the on-screen TouchScreenKeyboard. A pointer click activates it and
 * opens the keyboard seeded with the current text, and LateUpdate then polls the keyboard each
 * frame while it is active. Typed text goes either to onValueChanged or straight into text, and
 * the accepted text is written back to the keyboard. When the keyboard is closed, done or
 * cancelled, or the component is destroyed, deactivation raises onDeactivate and releases the
 * keyboard.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SimpleInput : MonoBehaviour, IPointerClickHandler
{
    public Image backGround;
    public Text inputText;
    public TouchScreenKeyboard keyboard;
    private bool _isActivate;

    private string _text = string.Empty;
    public string text
    {
        get
        {
            return _text;
        }
        set
        {
            // Only a changed value updates the Text component and raises onValueChanged.
            if (_text != value)
            {
                _text = value;
                inputText.text = value;
                if (onValueChanged != null)
                    onValueChanged(value);
            }

        }
    }

    public bool isActivate
    {
        get
        {
            return _isActivate;
        }
    }

    public event Action onActivate;
    public event Action onDeactivate;
    public Action<string> onValueChanged;

    public bool isHideInput = true;
    public TouchScreenKeyboardType keyBoardType = TouchScreenKeyboardType.ASCIICapable;

    private string lastFrameInput = string.Empty;

    private float backspaceInterval = 0.3f;
    private float backspaceTime = 0f;

    private void LateUpdate()
    {
        if (_isActivate)
            InputHandle();
    }

    private void OnDestroy()
    {
        DeactivateInputField();
    }

    /// <summary>
    /// Activate keyboard for point click event.
    /// </summary>
    public void ActivateInputField()
    {
        _isActivate = true;

        if (onActivate != null) onActivate();

        TouchScreenKeyboard.hideInput = isHideInput;
        keyboard = TouchScreenKeyboard.Open(string.Empty, keyBoardType, false, false, false, false);
        keyboard.text = text;
    }

    /// <summary>
    /// Close the keyboard and leave the input state.
    /// </summary>
    public void DeactivateInputField(bool forced = false)
    {
        // forced deactivates even when the field is already inactive, raising onDeactivate again.
        if (!_isActivate && !forced)
            return;

        _isActivate = false;

        if (onDeactivate != null) onDeactivate();

        if (keyboard != null)
        {
            keyboard.active = false;
            keyboard = null;
        }
    }

    /// <summary>
    /// Update Input field if keyboard is Inputing text or selecting candidates.
    /// </summary>
    private void InputHandle()
    {
        if (keyboard == null || !keyboard.active || keyboard.done || keyboard.wasCanceled)
        {
            DeactivateInputField();
            return;
        }

        string newInput = keyboard.text;
        if (lastFrameInput != newInput)
        {
            // When a listener exists it gets the raw input and text is left as is, so the listener
            // decides what to store. Writing text back to the keyboard then drops any input the
            // listener did not store.
            if (onValueChanged != null)
                onValueChanged(newInput);
            else
                text = newInput;

            keyboard.text = text;
            lastFrameInput = text;
        }
    }

    /// <summary>
    /// Point click handler.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_isActivate)
            ActivateInputField();
    }

    private void InputChar(char c)
    {
        string newString = text + c.ToString();
        if (onValueChanged != null)
            onValueChanged(newString);
        text = newString;
    }

    private void InputBackspace(bool forced = false)
    {
        // Throttles repeated deletes. A forced call sets a 0.3 s wait and later unforced calls set
        // a 0.1 s wait. So a held backspace deletes, then waits 0.3 s, then deletes every 0.1 s.
        if (forced || (Time.time - backspaceTime > backspaceInterval) && text.Length > 0)
        {
            backspaceInterval = forced ? 0.3f : 0.1f;
            backspaceTime = Time.time;

            string newString = text.Substring(0, text.Length - 1);
            if (onValueChanged != null)
                onValueChanged(newString);
            text = newString;
        }
    }
}
