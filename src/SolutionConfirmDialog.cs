/*
 * Confirmation dialog for using a solution: on load it reads how many hints a solution costs from
 * "appparams" (key "sol_cost_hint", falling back to the ParamsUtils default) and shows that count
 * in a singular or plural text. closeDetail is set to 0 on load and to 1 by the "btn_SolutionUse"
 * button just before it closes.
 */
using SYVORIX.UIFrame;
using RalbeVex.Public;
using UnityEngine.UI;

/// <summary>
/// 解决方案面板。
/// </summary>
public class SolutionConfirmDialog : AY_DialogView {
    /// <summary>
    /// 解决方案消耗提示数。
    /// </summary>
    int solCostHint = 1;

    [UnityEngine.SerializeField] Text m_solutionConfrim;

    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {
        base.OnInit();
        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    /// <summary>
    /// 加载视图事件。
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnLoad(object args) {
        base.OnLoad(args);
        closeDetail = 0;
        solCostHint = AY_Data.GetInt("appparams", "sol_cost_hint", ParamsUtils.GetDefault<int>("sol_cost_hint"));
        string txt = null;
        // A cost of 0 or less also takes the singular text; for example, 0 gives
        // SolutionConfirm_Single formatted with 0.
        if (solCostHint <= 1) {
            txt = string.Format(AY_Localization.GetText("SolutionConfirm_Single"), solCostHint);
        } else {
            txt = string.Format(AY_Localization.GetText("SolutionConfirm_Plural"), solCostHint);
        }

        SetText(txt);
    }

    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add ("btn_SolutionUse", OnUseSolutionClick);
        base.InitButton();
    }

    /// <summary>
    /// 点击使用解决方案的响应事件。
    /// </summary>
    void OnUseSolutionClick() {
        closeDetail = 1;
        NormalClose();
    }

    void SetText (string text) {
        m_solutionConfrim.text = text;
    }
}
