/*
 * A message waiting in AY_ViewManager's queue until the one on show completes.
 */
namespace SYVORIX.UIFrame
{
    public class MessageEntity
    {
        public string kind;
        public string msg;
        public string title;
        public object args;

        public MessageEntity(string kind, string msg, string title, object args)
        {
            this.kind = kind;
            this.msg = msg;
            this.title = title;
            this.args = args;
        }
    }
}
