/*
 * Declares UnityEvent types that carry a string, or a string and a float. It also declares a
 * message view that exposes one of each as read-only animation complete and update events, created
 * with the view. Show has an empty body here, and subclasses may override it.
 */
using UnityEngine.Events;

namespace SYVORIX.UIFrame
{
  public class AY_MsgAnimEvent : UnityEvent<string> { }
  public class AY_MsgAnimUpdateEvent : UnityEvent<string, float> { }

  /// <summary>
  /// 消息对话框视图.
  /// </summary>
  public class AY_MessageView : AY_View, IAY_MessageView
  {
    public const string KIND_HINT = "Hint";

    private AY_MsgAnimEvent _onComplete = new AY_MsgAnimEvent();
    public AY_MsgAnimEvent onAnimComplete {
      get { return _onComplete; }
    }

    private AY_MsgAnimUpdateEvent _onUpdate = new AY_MsgAnimUpdateEvent();
    public AY_MsgAnimUpdateEvent onAnimUpdate {
      get { return _onUpdate; }
    }

    public AY_MessageView()
      : base() {

    }

    public virtual void Show(string msg, string title = null, object args = null) {

    }
  }
}
