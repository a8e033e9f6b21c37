using SYVORIX.UIFrame;

/// <summary>
/// Ends a fetched puzzle: closes with detail 1 to make a puzzle of one's own, otherwise goes home
/// (PlayGroundScreen reads the detail).
/// </summary>
public class FinishCreatePuzzleDialog : AY_DialogView
{
    public override void OnInit()
    {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_CreatePuzzle", BtnCreatePuzzle);
        BtnActions.Add("btn_AfterFinishPuzzle", NormalClose);
        base.InitButton();
    }

    private void BtnCreatePuzzle()
    {
        closeDetail = 1;
        NormalClose();
    }
}
