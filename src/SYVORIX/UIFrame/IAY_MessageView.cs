/*
 * Contract for a view that shows a message with an optional title and extra arguments, and exposes
 * animation events.
 */
namespace SYVORIX.UIFrame
{
    public interface IAY_MessageView
    {
        void Show(string msg, string title = null, object args = null);

        AY_MsgAnimEvent onAnimComplete { get; }

        AY_MsgAnimUpdateEvent onAnimUpdate { get; }
    }
}
