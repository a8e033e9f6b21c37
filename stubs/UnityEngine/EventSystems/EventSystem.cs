// Stand-in for UnityEngine.EventSystems.EventSystem and its event data: the current event system (made on demand), pointer event values.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The scene's event system; when there is none, one is made on a new GameObject "EventSystem".
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>();
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (s_Current == null) s_Current = this;
        }

        protected override void OnDisable()
        {
            if (s_Current == this) s_Current = null;
            base.OnDisable();
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 delta { get; set; }
    }
}
