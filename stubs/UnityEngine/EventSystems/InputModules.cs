// Stand-in for UnityEngine.EventSystems input modules: present on the event system's object; no device input reaches them here.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
    }

    public abstract class PointerInputModule : BaseInputModule { }

    public class TouchInputModule : PointerInputModule
    {
    }
}
