/*
 * Kinds of view the framework handles; None comes last, not as the zero default.
 */
namespace SYVORIX.UIFrame
{
    public enum AY_ViewType
    {
        Screen,
        Dialog,
        Hud,
        Loading,
        Message,
        None
    }
}
