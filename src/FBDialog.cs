/*
 * A dialog stretched over its parent whose one registered button, btn_ConnectFB, closes it and
 * then calls FBHelper.ConnectFBAndDoStackedOperation.
 */
using SYVORIX.UIFrame;

public class FBDialog : AY_DialogView
{
    public override void OnInit()
    {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_ConnectFB", BtnConnectFB);
        base.InitButton();
    }

    private void BtnConnectFB()
    {
        NormalClose();
        FBHelper.ConnectFBAndDoStackedOperation();
    }
}
