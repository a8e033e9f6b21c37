/*
 * Dialog view that closes through NormalClose, which the close and back buttons share. It passes
 * closeDetail to listeners when entering ends, when closing begins and when exiting ends.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SYVORIX.UIFrame
{
    /// <summary>
    /// ダイアログ用View.
    /// 基本的にはAY_UIViewと同様だが、
    /// ダイアログならではの、Closeイベントが追加されている.
    /// </summary>
    public class AY_DialogView : AY_UIView
    {
        public class DlgCloseEvent : UnityEvent<int>
        {
        }

        /// <summary>dialogを閉じた際に代入される値</summary>
        [System.NonSerialized]
        public int closeDetail;

        protected bool _closeCancelled;
        protected bool _closing;
        public bool closing
        {
            get { return _closing; }
            set { _closing = value; }
        }

        [HideInInspector]
        public DlgCloseEvent onEnterEnd = new DlgCloseEvent();

        [HideInInspector]
        public DlgCloseEvent onClose = new DlgCloseEvent();

        [HideInInspector]
        public DlgCloseEvent onBeginClose = new DlgCloseEvent();

        /// <summary>
        /// Resets closeDetail and both close flags on every load, so a reused dialog starts open
        /// and closable.
        /// </summary>
        public override void OnLoad(object args)
        {
            base.OnLoad(args);
            closeDetail = 0;
            _closeCancelled = false;
            _closing = false;
            AY_ViewUtil.TransformCenterParent(rectTransform);
        }

        /// <summary>
        /// Drops begin-close and close listeners so handlers from one showing do not fire on the
        /// next.
        /// </summary>
        public override void OnUnload()
        {
            base.OnUnload();
            onBeginClose.RemoveAllListeners();
            onClose.RemoveAllListeners();
        }

        public override void OnEnterEnd()
        {
            base.OnEnterEnd();
            onEnterEnd.Invoke(closeDetail);
        }

        public override void OnExitEnd()
        {
            base.OnExitEnd();
            onClose.Invoke(closeDetail);
        }

        protected override void InitButton()
        {
            // btn_AndroidBack keeps any handler added before this runs; only a missing one is
            // mapped to NormalClose.
            BtnActions.Add("btn_CloseDialog", NormalClose);
            if (!BtnActions.ContainsKey("btn_AndroidBack"))
            {
                BtnActions.Add("btn_AndroidBack", NormalClose);
            }
            base.InitButton();
        }

        /// <summary>
        /// _closing makes repeated calls close only once. onBeginClose listeners may call
        /// CancelClose to skip CloseDialog; _closing then stays true, so later NormalClose calls do
        /// nothing until the next OnLoad.
        /// </summary>
        protected virtual void NormalClose()
        {
            if (!_closing)
            {
                _closing = true;
                onBeginClose.Invoke(closeDetail);
                if (!_closeCancelled)
                {
                    viewManager.CloseDialog(viewName, GetEffectParam(null, null, DIALOG_CLOSE));
                }
            }
        }

        public void CancelClose()
        {
            _closeCancelled = true;
        }
    }
}
