/*
 * A Selectable toggle that shows one of two visual states, normal or on, according to a boolean
 * flag. Left clicks and submit events flip the flag through InternalToggle, but only while the
 * component is active and interactable. The isOn setter applies the visuals through CommitState
 * and raises onValueChanged only on a real change. Left clicks also raise onClick with the
 * GameObject's name, which AY_ToggleGroup maps back to an index.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class AY_Toggle : Selectable, IPointerClickHandler, ISubmitHandler
{
    /// <summary>
    /// The visuals for one state. A null gameObject or a null label Text is skipped when the state
    /// is applied, but graphic is always assigned to targetGraphic, even when it is null.
    /// </summary>
    [Serializable]
    public class StateEntity
    {
        public GameObject gameObject;
        public Color textColor;
        public Graphic graphic;

        public StateEntity(GameObject go = null, Color textColor = default(Color), Graphic graphic = null) {
            gameObject = go;
            this.textColor = textColor;
            this.graphic = graphic;
        }
    }

    [SerializeField]
    private StateEntity m_normalState;
    [SerializeField]
    private Text m_labelText;

    [SerializeField]
    private bool m_isOn;
    [SerializeField]
    private StateEntity m_isOnState = new StateEntity(null, new Color(0.3f, 0.3f, 0.3f));

    [SerializeField]
    private string m_label = "Button";
    [SerializeField]
    private bool m_ChangeValueOnDown = true;

    /// <summary>
    /// 鼠标左键点击事件.
    /// </summary>
    [SerializeField]
    public ToggleClickedEvent onClick = new ToggleClickedEvent();

    /// <summary>
    /// 值改变事件.
    /// </summary>
    [SerializeField]
    public ToggleEvent onValueChanged = new ToggleEvent();

    /// <summary>
    /// Start first forces the normal visuals, and CommitState then applies the serialized m_isOn. A
    /// toggle saved as on therefore shows its on state without raising onValueChanged.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (m_isOnState.gameObject != null) m_isOnState.gameObject.SetActive(false);
        if (m_normalState.gameObject != null) m_normalState.gameObject.SetActive(true);

        if (m_labelText != null) m_labelText.color = m_normalState.textColor;
        targetGraphic = m_normalState.graphic;

        CommitState();
    }

    private void InternalToggle() {
        if (!this.IsActive() || !IsInteractable())
            return;

        isOn = !isOn;
    }

    /// <summary>
    /// onClick is invoked after the flip attempt even when InternalToggle returned early, so
    /// listeners must not assume the value changed.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData) {
        if (eventData.button != PointerEventData.InputButton.Left)
            return;

        InternalToggle();
        onClick.Invoke(this.gameObject.name);
    }

    /// <summary>
    /// Submit flips the value but raises no onClick, so a toggle group that listens only to clicks
    /// does not see it.
    /// </summary>
    public virtual void OnSubmit(BaseEventData eventData) {
        InternalToggle();
    }

    [Serializable]
    public class ToggleEvent : UnityEvent<bool> { }
    [Serializable]
    public class ToggleClickedEvent : UnityEvent<string> { }

    /// <summary>
    /// The Text is updated only when the label changes; the serialized default "Button" is never
    /// pushed to m_labelText by this code.
    /// </summary>
    public string label {
        get {
            return m_label;
        }
        set {
            if (m_label != value) {
                m_label = value;
                if (m_labelText != null) m_labelText.text = m_label;
            }
        }
    }

    private void CommitState() {
        if (m_isOn) {
            if (m_isOnState.gameObject != null) m_isOnState.gameObject.SetActive(true);
            if (m_normalState.gameObject != null) m_normalState.gameObject.SetActive(false);

            if (m_labelText != null) m_labelText.color = m_isOnState.textColor;
            targetGraphic = m_isOnState.graphic;
        }
        else {
            if (m_isOnState.gameObject != null) m_isOnState.gameObject.SetActive(false);
            if (m_normalState.gameObject != null) m_normalState.gameObject.SetActive(true);

            if (m_labelText != null) m_labelText.color = m_normalState.textColor;
            targetGraphic = m_normalState.graphic;
        }
    }

    /// <summary>
    /// CommitState runs before the event, so onValueChanged listeners already see the new visuals
    /// and targetGraphic.
    /// </summary>
    public bool isOn {
        get { return m_isOn; }
        set {
            if (m_isOn != value) {
                m_isOn = value;
                CommitState();
                onValueChanged.Invoke(value);
            }
        }
    }
}
