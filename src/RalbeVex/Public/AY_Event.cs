/*
 * The event object that AY_EventDispatcher hands to each AY_EventHandler: it carries the data
 * passed to Dispatch.
 */
namespace RalbeVex.Public
{
    public class AY_Event
    {
        public object data;

        public AY_Event(object data)
        {
            this.data = data;
        }
    }
}
