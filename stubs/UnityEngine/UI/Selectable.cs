// Stand-in for UnityEngine.UI selectables (Selectable, Button, InputField): pointer state, interactable, state transitions, click and value events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        bool m_Interactable = true;
        Graphic m_TargetGraphic;
        bool isPointerInside, isPointerDown;

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (isActiveAndEnabled) DoStateTransition(currentSelectionState, false);
            }
        }

        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }

        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        // False also when a CanvasGroup on this object or a parent (up to one that ignores its parents) is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            var groups = new List<CanvasGroup>();
            for (Transform t = transform; t != null; t = t.parent)
            {
                t.GetComponents(groups);
                foreach (CanvasGroup g in groups)
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Never gives Selected: this stub handles no select or deselect events and a press selects
        /// nothing in the EventSystem, unlike Unity.
        /// </summary>
        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        // How the selectable shows a state; nothing is drawn here.
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }

        protected override void OnEnable()
        {
            base.OnEnable();
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            isPointerInside = isPointerDown = false;
            DoStateTransition(SelectionState.Normal, true);
            base.OnDisable();
        }

        protected override void OnCanvasGroupChanged()
        {
            if (isActiveAndEnabled) DoStateTransition(currentSelectionState, false);
        }

        void Evaluate()
        {
            if (IsActive() && IsInteractable()) DoStateTransition(currentSelectionState, false);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = true;
            Evaluate();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            Evaluate();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            Evaluate();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            Evaluate();
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }
        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        /// <summary>
        /// Nothing in this stub raises onEndEdit and no typing reaches the field, so its text
        /// changes only when code sets it, unlike Unity's InputField.
        /// </summary>
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public Graphic placeholder { get; set; }

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        // Setting a different text raises onValueChanged; the placeholder shows only while the text is empty.
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
                m_OnValueChanged.Invoke(m_Text);
            }
        }
    }
}
