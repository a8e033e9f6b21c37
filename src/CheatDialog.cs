/*
 * A dialog stretched over its parent; its execute button closes it and passes the typed text to
 * GameCheat.ExecuteCheatCode.
 */
using UnityEngine.UI;
using SYVORIX.UIFrame;

public class CheatDialog : AY_DialogView
{
    public InputField CodeInputField;

    public override void OnInit()
    {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    protected override void InitButton()
    {
        BtnActions.Add("btn_ExcuteCheat", BtnExcuteCheat);
        base.InitButton();
    }

    private void BtnExcuteCheat()
    {
        string code = CodeInputField.text;
        // An empty field does nothing and keeps the dialog open, but whitespace-only text is still
        // passed on.
        if (code == string.Empty) return;
        NormalClose();
        GameCheat.ExecuteCheatCode(code);
    }
}
