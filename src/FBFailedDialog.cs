/*
 * A dialog stretched over its parent whose one registered button, btn_FBTryAgain, closes it and
 * then calls FBHelper.TryAgain.
 */
using SYVORIX.UIFrame;

public class FBFailedDialog : AY_DialogView
{
    public override void OnInit()
    {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_FBTryAgain", BtnFBTryAgain);
        base.InitButton();
    }

    private void BtnFBTryAgain()
    {
        NormalClose();
        FBHelper.TryAgain();
    }
}
