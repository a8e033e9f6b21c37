/*
 * A dialog stretched over its parent that sets its prompt to the localized DailyFinished2A text
 * each time it loads.
 */
using UnityEngine.UI;
using SYVORIX.UIFrame;

public class DailyFailedDialog : AY_DialogView
{
    public Text m_PromptText;

    public override void OnInit()
    {
        AY_ViewUtil.TransformFullParent(rectTransform);
        base.OnInit();
    }

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        m_PromptText.text = AY_Localization.GetText("DailyFinished2A");
    }
}
