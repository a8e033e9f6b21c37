/*
 * Base UI view that a view manager drives through OnInit, OnLoad, OnUnload and OnUninit, and that
 * can host child views. AddView loads a prefab from Resources by view type and name, instantiates
 * it under this object, initializes it hidden and non-interactive, then runs an enter transition
 * or shows it at once, before calling OnLoad. CloseView runs the exit transition and passes the
 * view to DestroyView, which unloads, uninitializes and destroys it. Fading and input go through a
 * CanvasGroup created on demand, and Update raises one-shot events on the frame after init or
 * load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;

namespace SYVORIX.UIFrame
{
	public class AY_View : MonoBehaviour
	{ 
		[SerializeField]
		public bool ignoreParentInteractable = false;
		
		private AY_ViewManager _viewManager;
		
		private string _viewName;
		
		private RectTransform _rectTransform;
		
		private CanvasGroup _canvasGroup;
		
		[NonSerialized]
		public ViewUpdatedEvent onInitUpdated = new ViewUpdatedEvent();
		[NonSerialized]
		public ViewUpdatedEvent onLoadUpdated = new ViewUpdatedEvent();

		public class ViewUpdatedEvent : UnityEvent<AY_View>
		{}

		/// <summary>
		/// Both start true, so the first Update raises each event once.
		/// </summary>
		protected bool onInitInvoked = true;
		protected bool onLoadInvoked = true;

		public virtual void OnUninit(){}

		public virtual void OnInit() {
			// Reading canvasGroup here creates the group if missing and syncs it with
			// interactable.
			canvasGroup.ignoreParentGroups = ignoreParentInteractable;

			onInitInvoked = true;
		}

		public virtual void OnLoad(object args) {

			onLoadInvoked = true;
		}
 
		public virtual void OnUnload() {
			// Stops every coroutine on this view, including pending frame and seconds delays and
			// the auto-enable timer.
			StopAllCoroutines();

			viewManager.RemoveListenerOfObject(this);
		}

		protected virtual void Update(){

			if (onInitInvoked) {
				onInitUpdated.Invoke(this);
				onInitInvoked = false;
			}

			if (onLoadInvoked) {
				onLoadUpdated.Invoke(this);
				onLoadInvoked = false;
			}
		}

		IEnumerator ToWaitForFramesDo(int frameCount, Action fuc){
			// A frameCount of 0 or less runs fuc at once, inside the StartCoroutine call.
			while (frameCount-- > 0) {
				yield return null;
			}
			if (fuc != null) fuc();
		}
		protected void WaitForFramesDo(int frameCount = 1, Action fuc = null){
			StartCoroutine(ToWaitForFramesDo(frameCount, fuc));
		}


		IEnumerator ToWaitForSecondsDo(float seconds, Action fuc){
			yield return new WaitForSeconds(seconds);
			if (fuc != null) fuc();
		}
		protected void WaitForSecondsDo(float seconds = 1, Action fuc = null){
			StartCoroutine(ToWaitForSecondsDo(seconds, fuc));
		}

		public AY_ViewManager viewManager { // Set automaticly with AY_ViewManager
			get { return _viewManager; }
		}

		public void SetViewManager(AY_ViewManager mgr)
		{
			_viewManager = mgr;
		}

		public string viewName {
			get { return _viewName; }
		}
		
		public void SetViewName(string value)
		{
			_viewName = value;
		}
		
		public RectTransform rectTransform {
			get {
				if(_rectTransform == null) {
					_rectTransform = gameObject.GetComponent<RectTransform>();
					if (_rectTransform == null) {
						_rectTransform = gameObject.AddComponent<RectTransform>();
					}
				}
				return _rectTransform;
			}
		}
		
		public CanvasGroup canvasGroup {
			get {
				if(_canvasGroup == null) {
					_canvasGroup = gameObject.GetComponent<CanvasGroup>();
					if (_canvasGroup == null) {
						_canvasGroup = gameObject.AddComponent<CanvasGroup>();
					}
					// A newly found or added group is set from the current interactable value.
					_canvasGroup.interactable = interactable;
					_canvasGroup.blocksRaycasts = interactable;
				}
				return _canvasGroup;
			}
		}
		
		public void SetIgnoreParentInteractable(bool value){
			ignoreParentInteractable = value;
			canvasGroup.ignoreParentGroups = ignoreParentInteractable;
		}

		public float alpha {
			get{
				return canvasGroup.alpha;
			}
			set{
				canvasGroup.alpha = value;
			}
		}

		private Coroutine _autoEnableCoroutine;
		IEnumerator AutoEnable( float delay ){
			yield return new WaitForSeconds(delay);
			SetEnable();
		}
		public virtual void SetEnable(){
			interactable = true;
			// Cancels any pending auto-enable, so an earlier SetDisable(delay) timer cannot fire
			// later.
			if(_autoEnableCoroutine != null){
				StopCoroutine(_autoEnableCoroutine);
			}
		}
		public virtual void SetDisable(){
			SetDisable(0);
		}
		/// <summary>
		/// A positive delay schedules SetEnable, so SetDisable(2) re-enables after 2 s, while 0
		/// leaves the view disabled until SetEnable. Any earlier timer is stopped first, so only
		/// the newest delay applies.
		/// </summary>
		public void SetDisable(float autoEnableDelay){
			interactable = false;
			if(_autoEnableCoroutine != null){
				StopCoroutine(_autoEnableCoroutine);
			}
			if(autoEnableDelay > 0){
				_autoEnableCoroutine = StartCoroutine(AutoEnable(autoEnableDelay));
			}
		}
		
		protected bool _interactable = true;

		public virtual bool interactable {
			get { return _interactable; }
			// blocksRaycasts follows interactable, so a disabled view neither handles nor blocks
			// pointer raycasts.
			set {
				_interactable = value;
				canvasGroup.interactable = value;
				canvasGroup.blocksRaycasts = value;
			}
		}

		/// <summary>
		/// Resource path templates per view type; {0} takes the view name, and subclasses can
		/// override the folders.
		/// </summary>
		protected virtual string screenFormat {
			get { return "Prefabs/Screens/{0}"; }
		}
		
		protected virtual string dlgFormat {
			get { return "Prefabs/Dialogs/{0}"; }
		}
		
		protected virtual string hudFormat {
			get { return "Prefabs/Huds/{0}"; }
		}
		
		protected virtual string loadingFormat {
			get { return "Prefabs/Loadings/{0}"; }
		}
		
		protected virtual string msgFormat {
			get { return "Prefabs/Messages/{0}"; }
		}
		
		/// <summary>
		/// A Dialog named Shop resolves to Prefabs/Dialogs/Shop; an unmatched type yields null.
		/// </summary>
		protected string GetViewSource(AY_ViewType viewType, string viewName) {
			if (viewType == AY_ViewType.Screen) {
				return string.Format(screenFormat, viewName);
			} else if (viewType == AY_ViewType.Dialog) {
				return string.Format(dlgFormat, viewName);
			} else if (viewType == AY_ViewType.Hud) {
				return string.Format(hudFormat, viewName);
			} else if (viewType == AY_ViewType.Loading) {
				return string.Format(loadingFormat, viewName);
			} else if (viewType == AY_ViewType.Message) {
				return string.Format(msgFormat, viewName);
			} else {
				return null;
			}
		}
		
		protected AY_ViewType GetViewType(AY_View view) {
			if (view is AY_ScreenView) {
				return AY_ViewType.Screen;
			} else if (view is AY_DialogView) {
				return AY_ViewType.Dialog;
			} else if (view is AY_HudView) {
				return AY_ViewType.Hud;
			} else if (view is IAY_MessageView) {
				return AY_ViewType.Message;
			} else {
				return AY_ViewType.None;
			}
		}
		
		protected AY_View GenerateView(GameObject parent, AY_ViewType viewType, string viewName) {
			AY_View result = null;
			string source = GetViewSource(viewType, viewName);
			GameObject viewPrefab = Resources.Load(source) as GameObject;
			
			// A missing prefab throws with the resolved path; a prefab without an AY_View yields
			// null.
			if(viewPrefab) {
				GameObject view = UnityEngine.Object.Instantiate(viewPrefab);
				
				result = view.GetComponent<AY_View>();
				if (result != null) {
					result.gameObject.transform.SetParent(parent.transform);
					// SetParent keeps world scale by default, so scale is reset to avoid
					// inheriting a scaled parent's factor.
					result.rectTransform.localScale = Vector3.one;
					result.SetViewName(viewName);
				}
			} else {
				throw new Exception("[" + GetType() + "]无法找到所指定的prefab{" + source + "}");
			}
			return result;
		}

		public AY_View AddView(AY_ViewType viewType, string viewName, Hashtable effectArgs = null, object args = null) {

			AY_View view = GenerateView(gameObject, viewType, viewName);
			
			view.SetViewManager(viewManager);

			view.OnInit();

			// Hidden and non-interactive until OnEffectComplete restores input at the end of the
			// enter effect.
			view.alpha = 0;
			view.interactable = false;

			// Add to know enter animation or effect is compleated.
			Action<object> OnEffectComplete = (v) => {
				(view as AY_UIView).OnEnterEnd();
				view.interactable = true;
			};


			if (effectArgs == null) {
				effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
			}

			// A name key replaces the whole table with a predefined effect from the main manager,
			// dropping any other keys passed in.
			if (effectArgs.Contains ("name")) {
				effectArgs = AY_ViewManager.main.GetPredefineEffect (effectArgs ["name"].ToString ());
			}

			// Animations, or any non-None effect that is not a slide, wait for the view's
			// onLoadUpdated (the frame after OnLoad below), then five more frames for layout,
			// before showing and transitioning. None or slide effects show the view and complete
			// immediately, before OnLoad runs.
			if (effectArgs.ContainsKey ("enteranim") || effectArgs.ContainsKey ("exitanim") || (effectArgs ["effect"].ToString () != "None" && !effectArgs ["effect"].ToString ().Contains ("Slide"))) {
				//增加判断是否包含Slide字段，如果有，则是滑动特效，不需要淡入淡出。
				// Start effect / animation after one frame for view is all reinitialized(on load) both (Layout etc..).
				UnityAction<AY_View> OnLoadUpdated = null;
				OnLoadUpdated = (v) => {
					// Removed on first call, so the enter transition starts only once.
					view.onLoadUpdated.RemoveListener (OnLoadUpdated);

					(view as AY_UIView).OnEnterBegin ();

					 // The delay coroutine runs on this parent view, so stopping the parent's
					 // coroutines within these frames leaves the child hidden.
					 WaitForFramesDo (5, () => {

						view.alpha = 1;
						if (effectArgs.ContainsKey ("enteranim") || effectArgs.ContainsKey ("exitanim")) {
							AY_TransitionEffect.TransitWithViewAnim (gameObject, view.gameObject, true, effectArgs, OnEffectComplete, null);
						} else {
							AY_TransitionEffect.Transit (gameObject, view.gameObject, 2, effectArgs, OnEffectComplete, null);
						}
					});
				};
				view.onLoadUpdated.AddListener (OnLoadUpdated);
			} else {
				// No change Content
				view.alpha = 1;
				OnEffectComplete(null);
			}
			
			// Called after the listener is added, so the next Update's onLoadUpdated reaches it.
			view.OnLoad(args);

			return view;
		}

		public void CloseView(AY_View view, bool destroyView = true, Hashtable effectArgs = null) { 

			view.interactable = false;

			(view as AY_UIView).OnExitBegin ();

			// Add to know exit animation or effect is compleated.
			Action<object> OnEffectComplete = (v) => {
				(view as AY_UIView).OnExitEnd();
				if (destroyView) {
					DestroyView(view);
				}
			};



			// Do animation / effect.
			if (effectArgs == null) {
				effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
			}

			if (effectArgs.Contains ("name")) {
				effectArgs = AY_ViewManager.main.GetPredefineEffect (effectArgs ["name"].ToString ());
			}

			// Exit mirrors enter with the views swapped and mode 1; a slide effect skips the
			// transition and completes at once.
			if (effectArgs.ContainsKey ("enteranim") || effectArgs.ContainsKey ("exitanim") || effectArgs ["effect"].ToString () != "None") {
				if (effectArgs.ContainsKey ("enteranim") || effectArgs.ContainsKey ("exitanim")) {
					AY_TransitionEffect.TransitWithViewAnim (view.gameObject, gameObject, false, effectArgs, OnEffectComplete, null);
				} else if (!effectArgs ["effect"].ToString ().Contains ("Slide")) {
					AY_TransitionEffect.Transit (view.gameObject, gameObject, 1, effectArgs, OnEffectComplete, null);
				} else {
					//更多的滑动特效放在这里处理
					OnEffectComplete(null);
				}
			} else {
				OnEffectComplete(null);
			}
		}
		public void DestroyView(AY_View view) { 
			
			view.OnUnload();
			view.OnUninit();
			// Destroy takes effect at frame end, so deactivating first stops the view updating and
			// drawing this frame.
			view.gameObject.SetActive(false);

			GameObject.DestroyObject(view.gameObject);

			Resources.UnloadUnusedAssets(); // Unload all resources those was loaded on view like sprites.
		}
	}

	public class OnEffectEvent : UnityEvent<object> {}
}
