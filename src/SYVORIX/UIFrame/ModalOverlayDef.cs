/*
 * Inspector settings of the backdrop that AY_ViewManager puts behind modal dialogs.
 */
namespace SYVORIX.UIFrame
{
    [System.Serializable]
    public class ModalOverlayDef
    {
        public ModalOverlayType type = ModalOverlayType.SolidColor;
    }
}
