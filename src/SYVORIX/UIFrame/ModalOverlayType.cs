/*
 * Backdrop styles behind a modal view; SolidColor is the zero default.
 */
namespace SYVORIX.UIFrame
{
    public enum ModalOverlayType
    {
        SolidColor,
        BlurZoomOut,
        Blur
    }
}
