/*
 * Shop dialog that sells five hint packs. Price and title labels are filled from AY_IAPMgr during
 * initialisation, and the title text depends on which screen or dialog opened the shop. Each buy
 * button locks the UI, shows the loading HUD and starts a purchase one frame later.
 * HintMgr.onBuyResult, subscribed only while loaded, unlocks the UI and then closes the shop,
 * opens ShopFailedDialog with the product id, or does nothing further.
 */
using System;

using RalbeVex.Public;

using UnityEngine;
using UnityEngine.UI;

using SYVORIX.UIFrame;

/// <summary>
/// 描述“商店”的弹窗。
/// </summary>
public class ShopDialog : AY_DialogView {
    /// <summary>
    /// 商店文字。
    /// </summary>
    public Text m_TitleText;

    /// <summary>
    /// 观看广告的文字描述的GameObject。
    /// </summary>
    public GameObject m_AdDesText;


    /// <summary>
    /// Parallel arrays: each PriceTag's GameObject name is the IAP product id looked up, and
    /// PriceTitle[i] labels the same product. PriceTitle needs at least as many entries as
    /// PriceTag.
    /// </summary>
    public Text[] PriceTag;
    public Text[] PriceTitle;
    /// <summary>
    /// 初始化视图事件。
    /// </summary>
    public override void OnInit() {

        UpdatePriceTag();
        AY_GTA.TrackeventShopView();

	    base.OnInit();

        AY_ViewUtil.TransformFullParent(rectTransform);
    }

    /// <summary>
    /// 加载视图事件。
    /// </summary>
    /// <param name="args">参数</param>
    public override void OnLoad(object args) {
        base.OnLoad(args);
        HintMgr.onBuyResult.AddListener(OnBuyResult);
        SetShopTitle(args);
    }

    /// <summary>
    /// 卸载视图事件。
    /// </summary>
    public override void OnUnload() {
        HintMgr.onBuyResult.RemoveListener(OnBuyResult);
        // closeDetail is reset to 0 here, so the value 1 set in OnBuyResult does not carry into
        // the next opening.
        closeDetail = 0;
        base.OnUnload();
    }

    /// <summary>
    /// 初始化按钮。
    /// </summary>
    protected override void InitButton() {
        //根据按钮的名字绑定相应的事件。
        BtnActions.Add("btn_Buy1", BtnBuy1);
        BtnActions.Add("btn_Buy2", BtnBuy2);
        BtnActions.Add("btn_Buy3", BtnBuy3);
        BtnActions.Add("btn_Buy4", BtnBuy4);
        BtnActions.Add("btn_Buy5", BtnBuy5);

        base.InitButton();
    }

    void SetShopTitle(object args) {
        m_TitleText.text = AY_Localization.GetText("ShopTitleA1");
		if (args != null) {
            // With args "PlayGroundScreen" or "MoreHintDialog" the shop shows ShopTitleA2. Any
            // other args, or null, keep ShopTitleA1.
            if (args.Equals("PlayGroundScreen") || args.Equals("MoreHintDialog")) {
                m_TitleText.text = AY_Localization.GetText("ShopTitleA2");
            }
		}
    }

    #region Button Callback

    void BtnBuy5() {
        AY_GTA.TrackeventShopClick("btn_Buy5");
        BuyHint(5);
    }
    void BtnBuy4() {
        AY_GTA.TrackeventShopClick("btn_Buy4");
        BuyHint(4);
    }
    void BtnBuy3() {
        AY_GTA.TrackeventShopClick("btn_Buy3");
        BuyHint(3);
    }
    void BtnBuy2() {
        AY_GTA.TrackeventShopClick("btn_Buy2");
        BuyHint(2);
    }
    void BtnBuy1() {
        AY_GTA.TrackeventShopClick("btn_Buy1");
        BuyHint(1);
    }

    #endregion
    void UpdatePriceTag () {
        for (int i = 0; i < PriceTag.Length; i++) {
            string price = AY_IAPMgr.GetIapData(PriceTag[i].name, "localized_price");
            string title = AY_IAPMgr.GetIapData(PriceTag[i].name, "title");
            // Missing store data shows the placeholders "$--" and "--"; titles are uppercased.
            PriceTag[i].text = string.IsNullOrEmpty(price) ? "$--" : price;
            PriceTitle[i].text = string.IsNullOrEmpty(title) ? "--" : title.ToUpper();
        }
    }

    public override void OnEnterBegin()
    {
        base.OnEnterBegin();
        // Listeners of onBeginClose receive the current closeDetail as soon as the enter animation
        // begins.
        onBeginClose.Invoke(closeDetail);
    }

    /// <summary>
    /// feedback 0 sets closeDetail to 1 before closing with the DIALOG_CLOSE effect. feedback 1
    /// opens ShopFailedDialog with goodsId. feedback 2 gets only the unlock above.
    /// </summary>
    void OnBuyResult(int feedback, int count, string goodsId) {
        viewManager.SetEnable();
        AY_ViewManager.SetLoadingHud(false);
        if (feedback == 0) {
            closeDetail = 1;
            viewManager.CloseDialog(name, AY_Tween.Hash("name", DIALOG_CLOSE));
        }
        else if (feedback == 1) {
            viewManager.PopupDialogByDef("ShopFailedDialog", goodsId);
        }
        else if (feedback == 2) {

        }
    }

    void BuyHint(int type) {
		// Product ids are "hint_" plus the type, so BtnBuy3 buys "hint_3". The purchase call runs
		// one frame after the UI is locked and the HUD shown.
		string goodsId = "hint_" + type;
        viewManager.SetDisable();
        AY_ViewManager.SetLoadingHud(true);
        GameUtils.WaitForFramesDo(1, ()=>{
            HintMgr.BuyHint(goodsId);
        });
    }
}
