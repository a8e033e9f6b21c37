/*
 * Marks a component that wants the view lifecycle messages (OnViewInit, OnViewLoad, OnViewEnterBegin,
 * OnViewEnterEnd, OnViewExitBegin, OnViewExitEnd, OnViewUnload, OnViewUninit) sent to its view.
 */
namespace SYVORIX.UIFrame
{
    public interface IAY_ViewAttachment
    {
    }
}
