/*
 * Passes pointer click, down, up, enter and exit events from this object to the matching handler
 * on its direct parent, so a child graphic can act as a hit area for the parent's control. The
 * parent is cached in Awake. Each event then looks up the parent's handler for that exact
 * interface and calls it only if one exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AY_HitArea : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{

    private Transform parentTransform;

    private void Awake()
    {
        // If the object is re-parented after Awake, events keep going to the old parent.
        parentTransform = transform.parent;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // An interface-typed GetComponent returns the first component on the parent that
        // implements it. Events are passed no further than the parent.
        IPointerClickHandler handler = parentTransform.GetComponent<IPointerClickHandler>();
        if(handler!=null)
        {
            handler.OnPointerClick(eventData);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        IPointerDownHandler handler = parentTransform.GetComponent<IPointerDownHandler>();
        if (handler != null)
        {
            handler.OnPointerDown(eventData);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        IPointerEnterHandler handler = parentTransform.GetComponent<IPointerEnterHandler>();
        if (handler != null)
        {
            handler.OnPointerEnter(eventData);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        IPointerExitHandler handler = parentTransform.GetComponent<IPointerExitHandler>();
        if (handler != null)
        {
            handler.OnPointerExit(eventData);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        IPointerUpHandler handler = parentTransform.GetComponent<IPointerUpHandler>();
        if (handler != null)
        {
            handler.OnPointerUp(eventData);
        }
    }
}
