// Stand-in for UnityEngine.EventSystems handler interfaces and ExecuteEvents: sends an event to every enabled component of a GameObject that handles it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        /// <summary>
        /// Only these four event functions exist here; Unity's ExecuteEvents also has exit, drag,
        /// submit and other handlers.
        /// </summary>
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);

        // Calls functor on each component of target that implements T and is enabled in an active object; true if any did.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = new List<T>();
            foreach (Component c in target.GetComponents<Component>())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) handlers.Add(h);
            // A handler that throws stops the remaining handlers and the exception reaches the
            // caller, unlike Unity, which logs each handler's exception and goes on.
            foreach (T h in handlers) functor(h, eventData);
            return handlers.Count > 0;
        }
    }
}
