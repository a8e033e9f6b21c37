/*
 * A view that calls AY_ViewUtil.TransformFullParent on load and adjusts for an ad banner through
 * FitAdBanner. It passes false when m_LayoutWithAdBanner is set, and true when only
 * m_AutoFitAdBanner is set. The adjustment is repeated 0.3 seconds after the enter transition
 * ends, when the view also starts listening to the view manager's banner show and hide messages.
 * It stops listening when the exit begins.
 */
using UnityEngine;

namespace SYVORIX.UIFrame
{
  /// <summary>
  ///  全屏的视图.
  /// </summary>
  public class AY_ScreenView : AY_UIView
  {
    [SerializeField]
    private bool m_LayoutWithAdBanner = false;
    [SerializeField]
    private bool m_AutoFitAdBanner = false;

    public AY_ScreenView() : base()
    {

    }

    public override void OnLoad(object args)
    {
      base.OnLoad(args);

      AY_ViewUtil.TransformFullParent(this.rectTransform);

      if (m_LayoutWithAdBanner) {
        FitAdBanner(false);
      } else if (m_AutoFitAdBanner) {
        FitAdBanner(true);
      }
    }

    public override void OnEnterEnd()
    {
      base.OnEnterEnd();

      // 延迟检测，防止广告界面刷新慢于这里速度
      this.WaitForSecondsDo(0.3f, () => {
        if (m_LayoutWithAdBanner) {
          FitAdBanner(false);
        } else if (m_AutoFitAdBanner) {
          FitAdBanner(true);
        }

        viewManager.AddListener("adbanner_show", OnAdBannerShow);
        viewManager.AddListener("adbanner_hide", OnAdBannerHide);
      });
    }

    public override void OnExitBegin()
    {
      base.OnExitBegin();

      viewManager.RemoveListener("adbanner_show", OnAdBannerShow);
      viewManager.RemoveListener("adbanner_hide", OnAdBannerHide);
    }

    /// <summary>
    /// Banner messages refit only in auto-fit mode; layout-only mode keeps the fit made on load and
    /// after entering.
    /// </summary>
    protected virtual void OnAdBannerShow()
    {
      if (m_AutoFitAdBanner) {
        FitAdBanner(true);
      }
    }

    protected virtual void OnAdBannerHide()
    {
      if (m_AutoFitAdBanner) {
        FitAdBanner(true);
      }
    }
  }
}
