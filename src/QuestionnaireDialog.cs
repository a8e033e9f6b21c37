/*
 * Runs a short survey across three panels: a start page, one page per entry in m_QuestionItems,
 * and a rating page. Titles come from a per-language JSON array: index 0 for the start page, i + 1
 * for question i, and the last entry for the rating page. Start shows question 0. Each answer
 * unhooks the listener and logs the choice, and after 0.3 seconds a coroutine moves to the next
 * question or to the rating page. cmplCount counts answered questions and is reported when the
 * rate or close button ends the dialog.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class QuestionnaireDialog : AY_DialogView
{
    [SerializeField] private bool m_PreloadStreamAsset;
    [SerializeField] private GameObject[] m_QuestionItems = new GameObject[0];
    [SerializeField] private Text m_StartTitleText;
    [SerializeField] private Text m_QuestionTitleText;
    [SerializeField] private Text m_RateTitleText;
    [SerializeField] private Text m_StartHintText;
    [SerializeField] private Text m_RateInfoText;
    [SerializeField] private Text m_RateHintText;
    [SerializeField] private GameObject m_StartObject;
    [SerializeField] private GameObject m_QuestionObject;
    [SerializeField] private GameObject m_RateObject;
    [SerializeField] private GameObject m_Bar;

    private JSONArray titles;
    private AY_ToggleGroup currToggleGroup;
    /// <summary>
    /// Stays -1 until Start is pressed, then holds the index of the shown question.
    /// </summary>
    private int currQuestionIdx = -1;
    private int cmplCount;

    public override void OnLoad(object args)
    {
        base.OnLoad(args);
        AY_ViewUtil.TransformFullParent(rectTransform);

        if (m_PreloadStreamAsset) {
            StreamTextureLoader[] loaders = GetComponentsInChildren<StreamTextureLoader>(true);
            foreach (StreamTextureLoader loader in loaders) {
                loader.Load();
            }
        }

		titles = AY_Data.GetJsonNode(AY_Localization.Language, "QuTitles").AsArray;

		m_StartObject.SetActive(true);
        m_QuestionObject.SetActive(false);
        m_RateObject.SetActive(false);

        for (int i = 0; i < m_QuestionItems.Length; i++) {
            m_QuestionItems[i].SetActive(false);
        }
        // Only the first question item is active after load, so the array needs at least one item.
        m_QuestionItems[0].SetActive(true);

        m_StartTitleText.text = (string) titles[0];
        int n = AY_Data.GetInt("appparams", "qu_reward", ParamsUtils.GetDefault<int>("qu_reward"));
        if (n <= 1) {
            m_StartHintText.text = string.Format(AY_Localization.GetText("QuStartHint_Single"), n);
            if (m_RateInfoText != null) {
                m_RateInfoText.text = string.Format(AY_Localization.GetText("QuRateInfo_Single"), n);
            }
            m_RateHintText.text = string.Format(AY_Localization.GetText("QuRateHint_Single"), n);
        } else {
            m_StartHintText.text = string.Format(AY_Localization.GetText("QuStartHint_Plural"), n);
            if (m_RateInfoText != null) {
                m_RateInfoText.text = string.Format(AY_Localization.GetText("QuRateInfo_Plural"), n);
            }
            m_RateHintText.text = string.Format(AY_Localization.GetText("QuRateHint_Plural"), n);
        }

        RateHelper.HandleQuestionnaireBegin();
    }

    protected override void InitButton()
    {
        BtnActions.Add("StartBtn", OnStartBtnClick);
        BtnActions.Add("RateBtn", OnRateBtnClick);
        base.InitButton();
    }

    private void CommitQuestion()
    {
        m_QuestionItems[currQuestionIdx].SetActive(true);
        // A listener is added each time a question is shown and removed on its first change, so
        // each question takes one answer.
        currToggleGroup = m_QuestionItems[currQuestionIdx].GetComponentInChildren<AY_ToggleGroup>();
        currToggleGroup.onValueChanged.AddListener(OnQuestionSelectChanged);

        m_QuestionTitleText.text = (string) titles[currQuestionIdx + 1];
        // The bar's toggle group tracks progress by selecting the current question's index.
        m_Bar.GetComponent<AY_ToggleGroup>().SelectedIndex = currQuestionIdx;
    }

    private IEnumerator NextQuestion()
    {
        yield return new WaitForSeconds(0.3f);

        m_QuestionItems[currQuestionIdx].SetActive(false);
        // At the last index the rating page replaces the question panel. Otherwise the index moves
        // on and the next question is wired up.
        if (currQuestionIdx >= m_QuestionItems.Length - 1) {
            m_QuestionObject.SetActive(false);
            m_RateObject.SetActive(true);
            m_RateTitleText.text = (string) titles[titles.Count - 1];
        } else {
            currQuestionIdx++;
            CommitQuestion();
        }

        // Incremented after the step, so it reaches m_QuestionItems.Length only when the last
        // answer's coroutine has finished.
        cmplCount++;
    }

    private void OnQuestionSelectChanged(int idx)
    {
        currToggleGroup.onValueChanged.RemoveListener(OnQuestionSelectChanged);
        AY_AudioMgr.PlaySound("OnButtonClick");
        // Blocks input for the same 0.3 seconds the coroutine waits.
        SetDisable(0.3f);

        RateHelper.TrackQuestionCmpl(currQuestionIdx, idx);

        StartCoroutine(NextQuestion());
        // currQuestionIdx still holds the answered question here, because the coroutine changes it
        // only after its wait.
        if (currQuestionIdx >= m_QuestionItems.Length - 1) {
            RateHelper.HandleQuestionnaireCmpl();
            // Moves the bar to index Length, one past the last question.
            m_Bar.GetComponent<AY_ToggleGroup>().SelectedIndex = m_QuestionItems.Length;
        }
    }

    private void OnStartBtnClick()
    {
        m_StartObject.SetActive(false);
        m_QuestionObject.SetActive(true);
        currQuestionIdx = 0;
        CommitQuestion();
    }

    private void OnRateBtnClick()
    {
        viewManager.CloseCurrDialogByDef();
        RateHelper.HandleRateBtnClicked("btn_QuCmplRate");
        // The last argument is 1 when cmplCount has reached the question count and 0 otherwise.
        // With 3 questions and cmplCount 2, it sends 0.
        RateHelper.TrackQuestionnaireCmpl("btn_rate", cmplCount, cmplCount >= m_QuestionItems.Length ? 1 : 0);
    }

    protected override void NormalClose()
    {
        base.NormalClose();
        // Reports under btn_x, using the same completion rule as the rate button.
        RateHelper.TrackQuestionnaireCmpl("btn_x", cmplCount, cmplCount >= m_QuestionItems.Length ? 1 : 0);
    }
}
