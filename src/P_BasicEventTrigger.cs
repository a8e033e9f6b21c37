/*
 * Lets code attach callbacks with no arguments to pointer events on a UI object. Each Unity
 * pointer handler calls Execute with its event type, which runs every registered entry of that
 * type in the order it was added. The Add overloads wrap a one- or two-argument action and its
 * fixed arguments in a P_Aciton adapter, so the stored callback takes no arguments. Entries are
 * never removed, so adding the same method twice runs it twice.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;//UGUI EventSystem

public class P_BasicEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler
{

    /// <summary>
    /// Pairs a callback with the pointer event type it answers.
    /// </summary>
    public class EventEntrance
    {
        public Action Callback;
        public P_EventType TypeID;
        public EventEntrance(Action method, P_EventType type)
        {
            Callback = method;
            TypeID = type;
        }
    }

    [HideInInspector]
    public List<EventEntrance> delegates = new List<EventEntrance>();

    //UGUI's interface - from Unity
    #region Impelement

    public void OnPointerClick(PointerEventData eventData)
    {
        Execute(P_EventType.OnClick);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        Execute(P_EventType.OnDown);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Execute(P_EventType.OnEnter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        Execute(P_EventType.OnExit);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Execute(P_EventType.OnUp);
    }

    #endregion

    private void Execute(P_EventType id)
    {
        // The count is read once, so an entry added by a callback during this pass only runs on
        // the next event.
        for (int i = 0, imax = delegates.Count; i < imax; ++i)
        {
            EventEntrance entrance = delegates[i];

            if (entrance.TypeID == id && entrance.Callback != null)
            {
                entrance.Callback();
            }
        }
    }

    public void Add( Action method, P_EventType type)
    {
        // This wrapper only holds the action, so its Method is the same delegate that was passed
        // in.
        P_Aciton pm=new P_Aciton(method);
        EventEntrance entrance = new EventEntrance(pm.Method, type);
        delegates.Add(entrance);
    }

    public void Add<T>( Action<T> method, T paraT, P_EventType type)
    {
        // The argument is stored when the entry is added, and each event calls method with that
        // same stored value.
        P_Aciton<T> pm = new P_Aciton<T>(method, paraT);
        EventEntrance entrance = new EventEntrance(pm.Method, type);
        delegates.Add(entrance);
    }

    public void Add<T,V>( Action<T,V> method, T paraT,V paraV, P_EventType type)
    {
        P_Aciton<T,V> pm = new P_Aciton<T,V>(method, paraT,paraV);
        EventEntrance entrance = new EventEntrance(pm.Method, type);
        delegates.Add(entrance);
    }

}

public class P_Aciton
{
    public Action Method;
    public P_Aciton(Action method)
    {
        Method = method;
    }
}
/// <summary>
/// Adapts a one-argument action to a plain Action by calling OrgMethod with the stored para.
/// </summary>
public class P_Aciton<T>
{
    public Action Method;
    Action<T> OrgMethod;
    T para;
    public P_Aciton(Action<T> method,T para)
    {
        OrgMethod = method;
        this.para = para;
        Method = Adapt;
    }
    public void Adapt()
    {
        OrgMethod(para);
    }
}
/// <summary>
/// The same adapter for two arguments, passing Tpara and Vpara in that order.
/// </summary>
public class P_Aciton<T,V>
{
    public Action Method;
    Action<T, V> OrgMethod;
    T Tpara;
    V Vpara;
    public P_Aciton(Action<T,V> method,T tpara,V vpara)
    {
        OrgMethod = method;
        Tpara = tpara;
        Vpara = vpara;
        Method = Adapt;
    }
    public void Adapt()
    {
        OrgMethod(Tpara,Vpara);
    }
}
