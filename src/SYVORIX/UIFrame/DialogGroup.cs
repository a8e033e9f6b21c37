/*
 * One open dialog in AY_ViewManager's stack: its view, its modal overlay (if it holds it), the
 * effect it opened with and whether it is still opening or closing.
 */
using System.Collections;

namespace SYVORIX.UIFrame
{
    public class DialogGroup
    {
        public string key;
        public bool isModal;
        public ModalOverlay overlay;
        public AY_DialogView view;
        public Hashtable effectArgs;
        public bool isOpening;
        public bool isClosing;

        public DialogGroup(string key, bool isModal, ModalOverlay overlay, AY_DialogView view, Hashtable effectArgs)
        {
            this.key = key;
            this.isModal = isModal;
            this.overlay = overlay;
            this.view = view;
            this.effectArgs = effectArgs;
        }
    }
}
