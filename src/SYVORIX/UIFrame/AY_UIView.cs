/*
 * Extends the base view with lifecycle forwarding, named-button wiring, localized text and
 * ad-banner layout. When an IAY_ViewAttachment component sits on the same object, each lifecycle
 * hook sends a matching OnView message to the object's components. OnLoad first localizes tagged
 * texts, then wires buttons once by matching child button names to keys in BtnActions, so
 * subclasses must fill BtnActions before the first load. The Android back key reuses the
 * btn_AndroidBack entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RalbeVex.Public;

namespace SYVORIX.UIFrame
{
	public class AY_UIView : AY_View
	{
		[SerializeField]
		private bool m_PlayAndroidBackAudio = true;
		public RalbeVex.Public.ADBannerMode mADBannerMode;

		protected const string SCREEN_FORWARD = "screenForward";
		protected const string SCREEN_BACK = "screenBack";
		protected const string DIALOG_OPEN = "dialogOpen";
		protected const string DIALOG_CLOSE = "dialogClose";
		protected const string HUD_OPEN = "hudOpen";
		protected const string HUD_CLOSE = "hudClose";
		protected const string SUB_VIEW_OPEN = "subViewOpen";
		protected const string SUB_VIEW_CLOSE = "subViewClose";

		/// <summary>
		/// Keyed by child AY_Button object name; read only on the first InitButton, so entries
		/// added after the first OnLoad are never attached.
		/// </summary>
		protected Dictionary<string, Action> BtnActions = new Dictionary<string, Action>();

		private bool hasAttachment = false;
		protected AY_Button[] AllButtons;
		private float lastAndroidBackTime = 0;
		private Action btnAndroidBack;
		private bool initButton;

#region public
		public RalbeVex.Public.ADBannerMode GetAdBannerMode(){
			return this.mADBannerMode;
		}
#endregion

		override public void OnInit() {
			base.OnInit();
			// Checked once here; every lifecycle hook below relies on this cached flag, so an
			// attachment added later receives no messages.
			hasAttachment = GetComponent<IAY_ViewAttachment>() != null;
			if (hasAttachment) {
				SendMessage("OnViewInit", SendMessageOptions.DontRequireReceiver);
			}
		}
		override public void OnLoad(object args) {
			base.OnLoad(args);

			InitSimText();
			InitButtonEntrance();

			if (hasAttachment) {
				// A null argument is sent as 0, so OnViewLoad receivers get a value rather than
				// null.
				object id = 0;
				if (args != null) id = args;
				SendMessage("OnViewLoad", id, SendMessageOptions.DontRequireReceiver);
			}
		}
		public virtual void OnEnterBegin() {
			if (hasAttachment) {
				SendMessage("OnViewEnterBegin", SendMessageOptions.DontRequireReceiver);
			}
		}
		public virtual void OnEnterEnd() {
			if (hasAttachment) {
				SendMessage("OnViewEnterEnd", SendMessageOptions.DontRequireReceiver);
			}
		}
		public virtual void OnExitBegin() {
			if (hasAttachment) {
				SendMessage("OnViewExitBegin", SendMessageOptions.DontRequireReceiver);
			}
		}
		public virtual void OnExitEnd() {
			if (hasAttachment) {
				SendMessage("OnViewExitEnd", SendMessageOptions.DontRequireReceiver);
			}
		}
		public override void OnUnload() {
			base.OnUnload();
			if (hasAttachment) {
				SendMessage("OnViewUnload", SendMessageOptions.DontRequireReceiver);
			}
		}
		public override void OnUninit() {
			base.OnUninit();
			if (hasAttachment) {
				SendMessage("OnViewUninit", SendMessageOptions.DontRequireReceiver);
			}
		}

		void OnAndroidBack() {
			// Ignores the key while the view is disabled, when no back handler was registered, or
			// within 0.3 s of the last accepted press; presses at 1.0 s and 1.2 s run the handler
			// once.
			if (interactable && btnAndroidBack != null && (Time.time - lastAndroidBackTime) > 0.3f) {
				AY_GTA.TrackeventSetEventFrom("btn_AndroidBack", viewName);
				if (m_PlayAndroidBackAudio)
				{
					RalbeVex.Public.AY_AudioMgr.PlaySound("OnButtonClick");
				}
				btnAndroidBack();
				lastAndroidBackTime = Time.time;
			}
		}
		
		protected void InitButtonEntrance() {
			// Guards against repeated OnLoad calls subscribing the same handlers to each button
			// again.
			if (!initButton) {
				initButton = true;
				InitButton();
			}
		}

		protected virtual void InitButton() {
			// Includes inactive children; a button whose name has no key in BtnActions gets no
			// handler.
			AllButtons = this.GetComponentsInChildren<AY_Button>(true);
			int n = AllButtons.Length;
			for (int i = 0; i < n; i++) {
				if (BtnActions.ContainsKey(AllButtons[i].name)) {
					AllButtons[i].OnBtnClick += BtnActions[AllButtons[i].name];
				}
			}

			if (BtnActions.ContainsKey("btn_AndroidBack")) {
				btnAndroidBack = BtnActions["btn_AndroidBack"];
			}
		}

		public void InitSimText() {
			Text[] texts = transform.GetComponentsInChildren<Text>(true);
			for (int i = 0; i < texts.Length; i++) {
				// Only texts tagged simText are localized, using the object's name as the lookup
				// key.
				if(texts[i].tag == "simText") {
					texts[i].text = AY_Localization.GetText(texts[i].name);
				}
			}
		}

		protected virtual Hashtable GetEffectParam(string to, string from = null, string defaultEffect = null) {
			return viewManager.GetEffectParam(to, from, 0, defaultEffect);
		}

		protected virtual Hashtable GetEffectParam(string to, string from = null, int tag = 0, string defaultEffect = null) {
			return viewManager.GetEffectParam(to, from, tag, defaultEffect);
		}

		public virtual void FitAdBanner(bool forAlreadyShow = false){
			// True reads the banner's current state; false predicts it from the mode and maximum
			// height. Either way the bottom offset becomes the banner height or 0.
			if(forAlreadyShow == true){
				if(RalbeVex.Public.AY_AdsUtils.IsADBannerAlreadyShow() == true){
					AY_ViewUtil.TransformSetBottomOffset(rectTransform, RalbeVex.Public.AY_AdsUtils.GetADBannerHeight());
				}else{
					AY_ViewUtil.TransformSetBottomOffset(rectTransform, 0);
				}
			}else{
				if(RalbeVex.Public.AY_AdsUtils.IsADBannerWillShow(mADBannerMode, GetAdBannerMaxHeight(), "default") == true){
					AY_ViewUtil.TransformSetBottomOffset(rectTransform, RalbeVex.Public.AY_AdsUtils.GetADBannerHeight());
				}else{
					AY_ViewUtil.TransformSetBottomOffset(rectTransform, 0);
				}
			}
		}

		public virtual float GetAdBannerMaxHeight()
		{
			// Defaults to the canvas root's full height; subclasses may return a smaller limit.
			return RalbeVex.Public.AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.height;
		}

        public virtual AY_AdBannerBGStyle GetAdBannerBGStyle() {
            return AY_BaseGameApp.GetAdBannerBGStyle();
        }
    }
}
