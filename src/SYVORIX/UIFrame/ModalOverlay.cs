/*
 * Backdrop that AY_ViewManager puts under a modal dialog. Init sets it up on its full-parent
 * "Overlay" object in the dialog layer; Close takes it away with its effect, CloseNow at once.
 */
using System.Collections;
using UnityEngine;

namespace SYVORIX.UIFrame
{
    public abstract class ModalOverlay : MonoBehaviour
    {
        public virtual void Init(AY_ViewManager viewManager, Hashtable args)
        {
        }

        public virtual void Close()
        {
            CloseNow();
        }

        public virtual void CloseNow()
        {
            Destroy(gameObject);
        }
    }
}
