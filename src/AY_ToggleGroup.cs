/*
 * Tracks a selected index over a fixed array of AY_Toggle and reports changes through
 * onValueChanged. Start subscribes to each toggle's onClick and turns on only the toggle whose
 * index matches the serialized selection. Clicks are mapped back to an index by GameObject name,
 * so toggles need distinct names; the first match wins.
 */
using UnityEngine;
using UnityEngine.Events;

public class AY_ToggleGroup : MonoBehaviour
{
    public class ChangedValueEvent : UnityEvent<int> { }

    [SerializeField]
    private bool m_allowMultiSelection;
    [SerializeField]
    private AY_Toggle[] m_Toggles = new AY_Toggle[0];

    [SerializeField]
    private int m_SelectedIndex = -1;    

    public int SelectedIndex {
        get { return m_SelectedIndex; }
        set { 
            if (m_SelectedIndex != value) {
                ChangedSelected(value);                
            }
        }
    }

    public int ItemCount {
        get { return m_Toggles.Length; }
    }

    /// <summary>
    /// 值改变事件.
    /// </summary>
    public ChangedValueEvent onValueChanged = new ChangedValueEvent();

    void Start() {
        for (int i = 0; i < m_Toggles.Length; i ++) {
            m_Toggles[i].onClick.AddListener(OnToggleClick);

            // preset
            if (i == m_SelectedIndex) {
                m_Toggles[i].isOn = true;
            }
            else {
                m_Toggles[i].isOn = false;
            }
        }
    }

    private int GetToggleIndex(string name) {
        int idx = -1;

        for (int i = 0; i < m_Toggles.Length; i ++) {
            if (m_Toggles[i].name == name) {
                idx = i;
                break;
            }
        }

        return idx;
    }

    /// <summary>
    /// Without multi-selection every toggle is cleared first, and a negative index leaves them all
    /// off. With multi-selection, toggles that are already on stay on. Setting isOn raises only the
    /// toggles' onValueChanged, not onClick, so this does not re-enter OnToggleClick.
    /// </summary>
    private void ChangedSelected(int newIdx) {
        if (!m_allowMultiSelection) {
            for (int i = 0; i < m_Toggles.Length; i ++) {
                m_Toggles[i].isOn = false;
            }
        }

        if (newIdx >= 0) {
            m_Toggles[newIdx].isOn = true;
        }
        m_SelectedIndex = newIdx;

        onValueChanged.Invoke(newIdx);
    }

    /// <summary>
    /// A name that matches no toggle gives -1, which clears the selection. A click on the toggle
    /// that is already selected changes no group state.
    /// </summary>
    void OnToggleClick(string name) {
        int newIdx = GetToggleIndex(name);
        if (newIdx != m_SelectedIndex) {
            ChangedSelected(newIdx);
        }
    }

}
