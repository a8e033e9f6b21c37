/*
 * Base for selectable rows that holds their pointer trigger. SelectThis makes this object the
 * event system's current selection.
 */
using UnityEngine;
using SYVORIX;
using UnityEngine.EventSystems;

public class U_MonoSelectItem : MonoBehaviour
{
    public P_BasicEventTrigger Trigger;

    protected void SelectThis()
    {
        EventSystem.current.SetSelectedGameObject(this.gameObject);
    }
}
