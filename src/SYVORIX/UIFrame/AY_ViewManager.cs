/*
 * Runs a Unity UI made of one current screen, a stack of dialogs, a list of HUDs, a queue of
 * messages and a loading HUD, each placed on its own layer object under two canvases. Init must
 * run first: it reads effect settings, splits the comma-separated name lists, builds the layers,
 * preloads cached views and opens the default screen. Views are opened through AddViewToLayer,
 * which reuses a cached view or generates one. An open either plays a transition once the view
 * raises onLoadUpdated or finishes at once. CloseView destroys or caches. SetDisable holds input
 * until TrySetEnable finds no screen or dialog transition pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using RalbeVex.Public;

namespace SYVORIX.UIFrame {

public class AY_ViewManager : AY_View {


    /// <summary>
    /// One extra key/value pair that GetPredefineEffect adds to the effect Hashtable; the value
    /// goes in as a string, not parsed.
    /// </summary>
    [System.Serializable]
    public class EffectVarItem {
        public string key;
        public string value;
    }

    [System.Serializable]
    public class EffectDef {
        /// <summary>
        /// Lookup key for GetPredefineEffectDef; when two entries share a name, the earlier one in
        /// m_PredefineEffect is always the one found.
        /// </summary>
        public string name;
        public AY_EffectType type;
        public float duration = 0.3f;
        public AY_Tween.EaseType ease = AY_Tween.EaseType.linear;
        public EffectVarItem[] vars = new EffectVarItem[0];

        public EffectDef(string name, AY_EffectType type = AY_EffectType.None,
            float duration = 0.3f, AY_Tween.EaseType ease = AY_Tween.EaseType.linear) {
            this.name = name;
            this.type = type;
            this.duration = duration;
            this.ease = ease;
        }
    }

    private static AY_ViewManager _main = null;
    /// <summary>
    /// Lazily finds the manager: among the AY_ViewManager objects FindObjectsOfType returns, the
    /// first whose tag lowercases to "viewroot" is cached. If none matches, null is returned and
    /// the search runs again on the next access. Static members such as SetLoadingHud and
    /// ShowMessage depend on this lookup.
    /// </summary>
    public static AY_ViewManager main {
        get {
            if (_main == null) {
                AY_ViewManager[] vms = GameObject.FindObjectsOfType<AY_ViewManager>();
                for (int i = 0; i < vms.Length; i++) {
                    if (vms[i].tag.ToLower() == "viewroot") {
                        _main = vms[i];
                        break;
                    }
                }
            }
            return _main;
        }
    }

    /// <summary>
    /// Screen that Init opens, using GetEffectParam(defaultViewName) as its effect; an empty value
    /// skips opening any screen.
    /// </summary>
    public string defaultViewName = "HomeScreen";
    /// <summary>
    /// When true, closed views are destroyed unless named in the explicit cache lists; when false,
    /// every closed view is parked in the cache instead.
    /// </summary>
    public bool immediatelyDestroy = true;

    /// <summary>
    /// Comma-separated screen view names, split in PreloadCacheViews; empty entries are dropped,
    /// and the names are compared exactly, so spaces around commas become part of a name.
    /// </summary>
    public string explicitCacheScreens;
    private List<string> explicitCacheScreenList;
    public string explicitCacheDialogs;
    private List<string> explicitCacheDialogList;

    /// <summary>
    /// Names of HUD GameObjects that become non-interactable while any dialog is open; filled by
    /// Init from m_PopupDisableHuds.
    /// </summary>
    private List<string> popupDisableHudList;

    [SerializeField]
    private Canvas m_ScreenCanvas;
    [SerializeField]
    private Canvas m_UpperCanvas;
    [SerializeField]
    private string m_PopupDisableHuds = "BannerHud";
    [SerializeField]
    private ModalOverlayDef m_ModalOverlayDef = new ModalOverlayDef();

    /// <summary>
    /// Reusable views keyed as "&lt;view type&gt;-&lt;view name&gt;", e.g. "Screen-HomeScreen"; a
    /// view taken from here by AddViewToLayer stays in the dictionary.
    /// </summary>
    private Dictionary<string, AY_View> cacheViews = new Dictionary<string, AY_View>();
    /// <summary>
    /// Parent for cached and preloaded views; Init deactivates it so anything parked here is not
    /// drawn.
    /// </summary>
    private GameObject cacheLayer;
    private GameObject screenLayer;
    private GameObject dialogLayer;
    private GameObject hudLayer;
    private GameObject loadingLayer;
    private GameObject msgLayer;

    [SerializeField]
    private TextAsset m_SettingsProvider;
    private JSONArray effectParamJSNArr;

    /// <summary>
    /// Shared dispatcher instance, captured when the manager is constructed; every event method in
    /// this class forwards to it.
    /// </summary>
    private RalbeVex.Public.AY_EventDispatcher dispatcher = RalbeVex.Public.AY_EventDispatcher.Instance;

    [SerializeField]
    [Range(1f, 60f)]
    private int m_EffectPrepareFrame = 5;

    /// <summary>
    /// Screen currently shown; it is replaced only after the outgoing screen has been closed.
    /// </summary>
    private AY_ScreenView _currentScreenView;
    /// <summary>
    /// Screen being brought in by an animated GotoScreen; non-null means a transition is in
    /// progress, and it is cleared when the transition coroutine finishes.
    /// </summary>
    private AY_ScreenView _nextScreenView;

    // DSL Part
    private Hashtable nextScreenEffArgs;
    /// <summary>
    /// Index of the HUD passed to the last RemoveHud call.
    /// </summary>
    private int hudClosingIndex;

    /// <summary>
    /// Open dialogs in opening order, so the last entry is the topmost dialog; each group holds the
    /// view, its effect args, its modal flag, its overlay and its opening/closing flags.
    /// </summary>
    private List<DialogGroup> dlgList = new List<DialogGroup>();
    /// <summary>
    /// Open HUDs in the order they were added; the last entry is treated as the current HUD.
    /// </summary>
    private List<AY_HudView> hudViewList = new List<AY_HudView>();

    // members used in Loading DSL
    public static AY_HudView loadingInstance;
    private static bool loadingHudInit = false;

    // members used in Msg DSL
    private int msgViewId = 0;
    /// <summary>
    /// Messages waiting while another message view is on screen; entries are taken from index 0, so
    /// they are shown in arrival order.
    /// </summary>
    private List<MessageEntity> stackedMsgEntityList = new List<MessageEntity>();
    private List<IAY_MessageView> msgViewList = new List<IAY_MessageView>();

    /// <summary>
    /// Linear search by exact name; returns null when no entry matches, which GetPredefineEffect
    /// turns into a no-effect table.
    /// </summary>
    private AY_ViewManager.EffectDef GetPredefineEffectDef(string name) {
        AY_ViewManager.EffectDef retObj = null;
        for (int i = 0; i < m_PredefineEffect.Length; i++) {
            if (m_PredefineEffect[i].name == name) {
                retObj = m_PredefineEffect[i];
                break;
            }
        }
        return retObj;
    }

    /// <summary>
    /// Copies the array into a list, appends, and copies it back. Because lookup stops at the first
    /// match, adding a name that already exists does not change which definition is used.
    /// </summary>
    public void AddPredefineEffect(AY_ViewManager.EffectDef def) {
        List<AY_ViewManager.EffectDef> defList = new List<AY_ViewManager.EffectDef>(m_PredefineEffect);
        defList.Add(def);
        m_PredefineEffect = defList.ToArray();
    }

    /// <summary>
    /// Builds the effect table for a named definition: "effect", "easetype" and "time" from the
    /// definition, then each var. For "screenForward" this gives effect SlideToLeft, easetype
    /// easeInSine, time 0.5. An unknown name yields only effect None, which callers handle as an
    /// instant change.
    /// </summary>
    public Hashtable GetPredefineEffect(string name) {
        Hashtable retObj = null;
        AY_ViewManager.EffectDef effectDef = GetPredefineEffectDef(name);
        if (effectDef != null) {
            retObj = AY_Tween.Hash(
                "effect", effectDef.type,
                "easetype", effectDef.ease, 
                "time", effectDef.duration);
            AY_ViewManager.EffectVarItem[] vars = effectDef.vars;
            if (vars.Length > 0) {
                for (int i = 0; i < vars.Length; i++) {
                    retObj.Add(vars[i].key, vars[i].value);
                }
            }
        } else {
            retObj = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        return retObj;
    }

    /// <summary>
    /// Predefined effects.
    /// "name" is name of the predefine effect, "type" is the effect type,
    /// "duration" is the animation time, and "ease" is the ease type.
    /// </summary>
    [SerializeField]
    public EffectDef[] m_PredefineEffect = {
        new EffectDef("screenForward", AY_EffectType.SlideToLeft, 0.5f, AY_Tween.EaseType.easeInSine),
        new EffectDef("screenBack", AY_EffectType.SlideToRight, 0.5f, AY_Tween.EaseType.easeInSine),
        new EffectDef("dialogOpen", AY_EffectType.FadeIn, 0.4f, AY_Tween.EaseType.easeOutSine),
        new EffectDef("dialogClose", AY_EffectType.FadeOut, 0.4f, AY_Tween.EaseType.easeInSine),
        new EffectDef("hudOpen", AY_EffectType.FadeIn, 0.4f, AY_Tween.EaseType.easeOutSine),
        new EffectDef("hudClose", AY_EffectType.FadeOut, 0.4f, AY_Tween.EaseType.easeInSine),
        new EffectDef("subViewOpen", AY_EffectType.FadeIn, 0.3f, AY_Tween.EaseType.easeOutSine),
        new EffectDef("subViewClose", AY_EffectType.FadeOut, 0.3f, AY_Tween.EaseType.easeInSine)
    };

    public ModalOverlayDef modalOverlayDef {
        get{ return m_ModalOverlayDef; }
    }

    /// <summary>
    /// Without a settings asset effectParamJSNArr stays null, and GetEffectParam then falls back to
    /// defaultName only.
    /// </summary>
    private void ParseSettingData() {
        if (m_SettingsProvider == null) {
            return;
        }
        // Only the "effectparams" array of the settings JSON is used; other root keys are ignored.
        JSONNode rootNode = JSONNode.Parse(m_SettingsProvider.text, true);
        if (rootNode["effectparams"] != null) {
            effectParamJSNArr = rootNode["effectparams"].AsArray;
        }
    }

    /// <summary>
    /// Picks the first "effectparams" entry whose "to" matches the target case-insensitively. Its
    /// "from" and "tag" must also fit: "from" must be given on both sides and equal, or absent on
    /// both. The entry's tag must equal the tag argument; an entry with no tag matches only tag 0.
    /// The entry's "def" becomes the result; with no match, a table holding only defaultName, or
    /// null.
    /// </summary>
    public Hashtable GetEffectParam(string to, string from = null, int tag = 0, string defaultName = null) {
        Hashtable retHash = null;
        if (effectParamJSNArr == null) {
            if (!string.IsNullOrEmpty(defaultName)) {
                retHash = new Hashtable();
                retHash["name"] = defaultName;
            }
            return retHash;
        }
        JSONNode retNode = null;
        // Example: entry {"to":"Shop","from":"Home","def":{"name":"screenForward"}} matches
        // GetEffectParam("shop", "HOME") with tag 0, but not GetEffectParam("shop"), because the
        // entry names a "from" and the call does not.
        if (!string.IsNullOrEmpty(to)) {
            foreach (JSONNode node in effectParamJSNArr) {
                if (node["to"] != null && node["to"].Value.ToLower() == to.ToLower()) {
                    // An entry with "from" is considered only when the caller passes a non-empty
                    // from; if the names differ, it is skipped.
                    if (node["from"] != null && !string.IsNullOrEmpty(from)) {
                        if (node["from"].Value.ToLower() == from.ToLower()) {
                            if (node["tag"] != null) {
                                if (node["tag"].AsInt == tag) {
                                    retNode = node;
                                }
                            } else {
                                if (tag == 0) {
                                    retNode = node;
                                }
                            }
                        }
                    } else if (node["from"] == null && string.IsNullOrEmpty(from)) {
                        // Entries without "from" serve calls made without a from, such as Init's
                        // call for the default screen.
                        if (node["tag"] != null) {
                            if (node["tag"].AsInt == tag) {
                                retNode = node;
                            }
                        } else {
                            if (tag == 0) {
                                retNode = node;
                            }
                        }
                    }
                    // The first entry that fits wins; later entries with the same keys are never
                    // reached.
                    if (retNode != null) {
                        break;
                    }
                }
            }
        }
        if (retNode != null) {
            JSONNode effect = null;
            
            // A matched entry without "def" logs a warning and returns null, and defaultName is
            // not used in that case.
            if (retNode["def"] == null) {
                Debug.LogWarning("effect params format error!");
            } else {
                effect = retNode["def"];
                retHash = new Hashtable();
                // A "name" in def takes precedence: it is returned alone, and the caller later
                // swaps it for the predefined effect. Otherwise the exit and enter animation names
                // and an optional float blending time are copied.
                if (effect["name"] != null) {
                    retHash["name"] = effect["name"].Value;
                } else if (effect["exitanim"] != null || effect["enteranim"] != null) {
                    if (effect["exitanim"] != null) {
                        retHash["exitanim"] = effect["exitanim"].Value;
                    }
                    if (effect["enteranim"] != null) {
                        retHash["enteranim"] = effect["enteranim"].Value;
                    }
                    if (effect["blendingtime"] != null) {
                        retHash["blendingtime"] = effect["blendingtime"].AsFloat;
                    }    
                }
            }

        } else {
            // No entry fitted, so defaultName, if given, is wrapped the same way a settings "name"
            // would be.
            if (!string.IsNullOrEmpty(defaultName)) {
                retHash = new Hashtable();
                retHash["name"] = defaultName;
            }
        }
        return retHash;
    }

    /// <summary>
    /// Order matters: settings are parsed before the default screen asks GetEffectParam for its
    /// effect. The HUD list is split before any dialog can use it. Layers must exist before
    /// PreloadCacheViews parents views to cacheLayer and before any view is opened.
    /// </summary>
    public void Init() {
        ParseSettingData();
        if (m_PopupDisableHuds != null) {
            // Runs only when the serialized string is non-null; popupDisableHudList is used
            // unchecked by SetDisableHudsInteractable.
            string[] splitedStr = m_PopupDisableHuds.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
            popupDisableHudList = new List<string>(splitedStr);
        }
        InitLayer();
        PreloadCacheViews();
        if (!string.IsNullOrEmpty(defaultViewName)) {
            GotoScreen(defaultViewName, GetEffectParam(defaultViewName));
        }
    }

    /// <summary>
    /// Layers are created in sibling order under each canvas, so later ones draw on top: on the
    /// upper canvas, messages above loading above HUDs above dialogs.
    /// </summary>
    private void InitLayer() {
        cacheLayer = addLayer("CacheLayer", m_ScreenCanvas.transform);
        cacheLayer.SetActive(false);
        screenLayer = addLayer("ScreenLayer", m_ScreenCanvas.transform);
        dialogLayer = addLayer("DialogLayer", m_UpperCanvas.transform);
        hudLayer = addLayer("HudLayer", m_UpperCanvas.transform);
        loadingLayer = addLayer("LoadingLayer", m_UpperCanvas.transform);
        msgLayer = addLayer("MsgLayer", m_UpperCanvas.transform);
    }

    /// <summary>
    /// AddComponent&lt;RectTransform&gt; replaces the new object's plain Transform, so the cast
    /// passed to TransformFullParent yields a RectTransform.
    /// </summary>
    private GameObject addLayer(string name, Transform parent) {
        GameObject retObj = new GameObject(name);
        retObj.AddComponent<RectTransform>();
        retObj.transform.SetParent(parent);
        AY_ViewUtil.TransformFullParent(retObj.transform as RectTransform);
        return retObj;
    }

    /// <summary>
    /// Only these five keys are recognised; any other name, including the cache layer, returns
    /// null.
    /// </summary>
    public GameObject GetLayer(string name) {
        if (name == "screen") {
            return screenLayer;
        }
        if (name == "dialog") {
            return dialogLayer;
        }
        if (name == "hud") {
            return hudLayer;
        }
        if (name == "loading") {
            return loadingLayer;
        }
        if (name == "msg") {
            return msgLayer;
        }
        return null;
    }

    /// <summary>
    /// Input is restored only when no screen transition is pending and no dialog is opening or
    /// closing; each completion path calls this, so the last one to finish re-enables.
    /// </summary>
    private void TrySetEnable() {
        if (!IsScreenTransiting() && !IsDlgOpeningOrClosing()) {
            SetEnable();
        }
    }

    /// <summary>
    /// A table with "enteranim" or "exitanim" counts as animated. Otherwise the string form of its
    /// "effect" entry decides, and AY_EffectType.None means an instant open or close.
    /// </summary>
    private bool IsValidEffectArgs(Hashtable args) {
        return args.ContainsKey("enteranim") || args.ContainsKey("exitanim") || args["effect"].ToString() != "None";
    }

    /// <summary>
    /// Reuses a cached view when one exists under "&lt;type&gt;-&lt;name&gt;" and reactivates it.
    /// Otherwise it generates one, attaches this manager and runs OnInit once. Both kinds are then
    /// reparented to the requested layer and given initAlpha. Animated opens pass 0 so the view
    /// stays invisible until its transition starts.
    /// </summary>
    private AY_View AddViewToLayer(GameObject layer, AY_ViewType viewType, string viewName, float initAlpha = 1f) {
        AY_View view = GetViewFromCache(viewType, viewName);
        if (view != null) {
            view.gameObject.SetActive(true);
        }
        if (view == null) {
            view = GenerateView(layer, viewType, viewName);
            view.SetViewManager(this);
            view.OnInit();
        }
        view.gameObject.transform.SetParent(layer.transform);
        view.alpha = initAlpha;
        // Strips Unity's "(Clone)" suffix (7 characters), e.g. "BannerHud(Clone)" becomes
        // "BannerHud", so GameObject names match the names used in popupDisableHudList.
        if (view.gameObject.name.EndsWith("(Clone)")) {
            view.gameObject.name = view.gameObject.name.Substring(0, view.gameObject.name.Length - 7);
        }
        return view;
    }

    // this method is safe for using in invoke.
    private void CloseView(AY_View view) {
        // OnUnload always runs first. A view is destroyed, after OnUninit and deactivation, only
        // when immediatelyDestroy is on and its name is not in the explicit cache lists. Otherwise
        // it is parked in the cache without OnUninit, so a reused view does not run OnInit again.
        view.OnUnload();
        AY_ViewType viewType = GetViewType(view);
        if (immediatelyDestroy) {
            if (!IsExplicitCache(viewType, view.viewName)) { 
                view.OnUninit();
                view.gameObject.SetActive(false);
                GameObject.DestroyObject(view.gameObject);
            } else {
                CacheView(viewType, view);
            }
        } else {
            CacheView(viewType, view);
        }
        // Runs after every close, so assets freed by a destroyed view are released right away.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Each listed screen and dialog is generated once onto the inactive cacheLayer and stored
    /// under "Screen-" or "Dialog-" plus its name. The prefix must match the key GetViewFromCache
    /// builds from the enum name. A name listed twice is loaded only once because of the
    /// ContainsKey check.
    /// </summary>
    private void PreloadCacheViews() {
        if (explicitCacheScreens != null) {
            string[] splitedStr = explicitCacheScreens.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
            explicitCacheScreenList = new List<string>(splitedStr);
            if (explicitCacheScreenList.Count > 0) {
                AY_View view = null;
                string key;
                for (int i = 0; i < explicitCacheScreenList.Count; i++) {
                    key = "Screen-" + explicitCacheScreenList[i];
                    if (!cacheViews.ContainsKey(key)) {
                        view = null;
                        view = AddViewToLayer(cacheLayer, AY_ViewType.Screen, explicitCacheScreenList[i]);
                        if (view != null) {
                            cacheViews[key] = view;
                        }
                    }
                }
            }
        }
        if (explicitCacheDialogs != null) {
            string[] splitedStr = explicitCacheDialogs.Split(new char[]{','}, System.StringSplitOptions.RemoveEmptyEntries);
            explicitCacheDialogList = new List<string>(splitedStr);
            if (explicitCacheDialogList.Count > 0) {
                AY_View view = null;
                string key;
                for (int i = 0; i < explicitCacheDialogList.Count; i++) {
                    key = "Dialog-" + explicitCacheDialogList[i];
                    if (!cacheViews.ContainsKey(key)) {
                        view = null;
                        view = AddViewToLayer(cacheLayer, AY_ViewType.Dialog, explicitCacheDialogList[i]);
                        if (view != null) {
                            cacheViews[key] = view;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Decides destroy-or-cache in CloseView; only screens and dialogs can be explicitly cached,
    /// and every other view type returns false.
    /// </summary>
    private bool IsExplicitCache(AY_ViewType viewType, string viewName) {
        if (viewType == AY_ViewType.Screen) {
            return explicitCacheScreenList.IndexOf(viewName) == -1 ? false : true;
        } else if (viewType == AY_ViewType.Dialog) {
            return explicitCacheDialogList.IndexOf(viewName) == -1 ? false : true;
        }
        return false;
    }

    /// <summary>
    /// Builds the key from the enum member name, e.g. AY_ViewType.Dialog and "Settings" give
    /// "Dialog-Settings", the same form PreloadCacheViews and CacheView use.
    /// </summary>
    private AY_View GetViewFromCache(AY_ViewType viewType, string viewName) {
        string key = viewType.ToString() + "-" + viewName;
        if (cacheViews.ContainsKey(key)) {
            return cacheViews[key];
        }
        return null;
    }

    /// <summary>
    /// Deactivates the view and moves it under cacheLayer. A key already present keeps its first
    /// stored view, so at most one view per type and name is kept for reuse.
    /// </summary>
    private void CacheView(AY_ViewType viewType, AY_View view) {
        if (view != null) {
            view.gameObject.SetActive(false);
            view.rectTransform.SetParent(cacheLayer.transform);
            string key = viewType.ToString() + "-" + view.viewName;
            if (!cacheViews.ContainsKey(key)) {
                cacheViews[key] = view;
            }
        }
    }

    /// <summary>
    /// The topmost dialog takes priority over the screen; the lookup by name finds the top entry
    /// because GetDialogIndex searches from the end.
    /// </summary>
    public AY_View GetCurrScreenOrDialog() {
        if (GetDialogCount() > 0) {
            return GetDialog(GetCurrDialogName());
        }
        return GetCurrScreen();
    }

    public string GetCurrScreenOrDialogName() {
        if (GetDialogCount() > 0) {
            return GetCurrDialogName();
        }
        return GetCurrScreenName();
    }

    /// <summary>
    /// Called before a screen transition: the banner is hidden early if the incoming view wants it
    /// hidden or allows less height than the banner needs. Example: banner height 50 and view max
    /// 40 hides it.
    /// </summary>
    private void UpdateADBannerByExit(AY_UIView nextView) {
        if (nextView.GetAdBannerMode() == ADBannerMode.hide || nextView.GetAdBannerMaxHeight() < AY_AdsUtils.GetADBannerHeight()){
            AY_AdsUtils.HideADBanner();
        }
    }

    /// <summary>
    /// Called after a transition ends: the banner is shown only for mode show with enough room, and
    /// the background style is always applied.
    /// </summary>
    private void UpdateADBannerByEnter(AY_UIView currView) {
        if (currView.GetAdBannerMode() == ADBannerMode.show && currView.GetAdBannerMaxHeight() >= AY_AdsUtils.GetADBannerHeight()){
            AY_AdsUtils.ShowADBanner("default");
        }
        AY_AdsUtils.SetAdBannerBGSytle(currView.GetAdBannerBGStyle());
    }

    /// <summary>
    /// Combines the exit and enter rules for changes that happen at once. With a mode other than
    /// hide or show and enough room, banner visibility is left unchanged.
    /// </summary>
    private void UpdateADBanner(AY_UIView currView) {
        if (currView.GetAdBannerMode() == ADBannerMode.hide || currView.GetAdBannerMaxHeight() < AY_AdsUtils.GetADBannerHeight()){
            AY_AdsUtils.HideADBanner();
        } else if (currView.GetAdBannerMode() == ADBannerMode.show && currView.GetAdBannerMaxHeight() >= AY_AdsUtils.GetADBannerHeight()){
            AY_AdsUtils.ShowADBanner("default");
        }
        AY_AdsUtils.SetAdBannerBGSytle(currView.GetAdBannerBGStyle());
    }
    
    #region Goto_Screen_Impl

    private bool IsScreenTransiting() {
        return _nextScreenView != null;
    }

    /// <summary>
    /// Wraps a bare effect type into a table; AY_EffectType.None takes the instant path of the
    /// Hashtable overload.
    /// </summary>
    public void GotoScreen(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null) {
        GotoScreen(viewName, AY_Tween.Hash("effect", effectType), args);
    }

    // do close last screen
    private IEnumerator OnScreenEffectCompleteEnumerator(object args) {
        // because AddViewToLayer method OnInit In LateUpdate, will result in a bad problem,
        // such as GetAdBannerMode() of the nextview will get wrong.
        yield return 1;
        // Each yield waits one frame, so the old screen's OnExitEnd, its CloseView and the swap
        // happen on separate frames. fromScreen stays empty when there was no previous screen.
        string fromScreen = string.Empty;
        if (_currentScreenView) {
            fromScreen = _currentScreenView.viewName;
            _currentScreenView.OnExitEnd(); 
            yield return 1;
            CloseView(_currentScreenView);
            // once close, the ad banner(if it exit) will be destoryed. we need refresh it.
            yield return 1;
        }

        // Swapping and then clearing _nextScreenView ends the transition, which lets TrySetEnable
        // re-enable input and allows the next GotoScreen.
        string toScreen = _nextScreenView.viewName;
        _currentScreenView = _nextScreenView;
        _currentScreenView.OnEnterEnd();
        _nextScreenView = null;
        TrySetEnable();

        UpdateADBannerByEnter(_currentScreenView);

        // Runs after the banner refresh, with the old and new screen names.
        AY_AdsUtils.ShowInterstitialOnScreen(fromScreen, toScreen);
    }

    private void OnScreenEffectComplete(object args) {
        StartCoroutine(OnScreenEffectCompleteEnumerator(args));
    }

    // do the next screen enter effect
    private void OnNextScreenViewLoadUpdated(AY_View v) {
        // The listener is removed first, so a view that reports loading more than once starts only
        // one enter transition.
        _nextScreenView.onLoadUpdated.RemoveListener(OnNextScreenViewLoadUpdated);
        // Deferred enter step: the old screen gets OnExitBegin, the new one becomes visible, and
        // the banner is hidden if needed. The transition then runs from old to new; it uses view
        // animations when the table names "enteranim" or "exitanim" and a tween effect otherwise.
        System.Action enterAniAction = () => {
            if (_currentScreenView != null) {
                _currentScreenView.OnExitBegin();
            }
            _nextScreenView.alpha = 1f;
            UpdateADBannerByExit(_nextScreenView);
            GameObject fromScreen = _currentScreenView != null ? _currentScreenView.gameObject : null;
            GameObject toScreen = _nextScreenView.gameObject;
            if (nextScreenEffArgs.Contains("enteranim") || nextScreenEffArgs.Contains("exitanim")) {
                AY_TransitionEffect.TransitWithViewAnim(fromScreen, toScreen, true, nextScreenEffArgs, OnScreenEffectComplete);
            } else {
                AY_TransitionEffect.Transit(fromScreen, toScreen, 2, nextScreenEffArgs, OnScreenEffectComplete);
            }
        };

        // OnEnterBegin runs immediately, and the visible transition starts m_EffectPrepareFrame
        // frames later.
        _nextScreenView.OnEnterBegin();
        if (_currentScreenView != null) {
            WaitForFramesDo(m_EffectPrepareFrame, enterAniAction);
        } else {
            WaitForFramesDo(m_EffectPrepareFrame, enterAniAction);
        }
    }

    /// <summary>
    /// Ignored while a previous animated change is still running. An animated change loads the new
    /// screen invisibly and waits for its onLoadUpdated before transitioning. An instant change
    /// closes the old screen and shows the new one in the same call. In both cases input stays
    /// disabled until TrySetEnable finds nothing pending.
    /// </summary>
    public void GotoScreen(string viewName, Hashtable effectArgs, object args = null) {
        if (IsScreenTransiting()) {
            return;
        }
        if (effectArgs == null) {
            effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        // A "name" key replaces the whole table with the predefined effect, so any other keys
        // passed alongside it are dropped.
        if (effectArgs.ContainsKey("name")) {
            effectArgs = GetPredefineEffect(effectArgs["name"].ToString());
        }
        // Disables input before any view work; both paths end in TrySetEnable, directly or from
        // the completion coroutine.
        SetDisable();
        nextScreenEffArgs = effectArgs;
        // Animated path: the screen enters invisible at alpha 0 and is shown only when the
        // transition begins.
        if (IsValidEffectArgs(effectArgs)) {
            _nextScreenView = AddViewToLayer(screenLayer, AY_ViewType.Screen, viewName, 0f) as AY_ScreenView;
            _nextScreenView.OnLoad(args);
            _nextScreenView.onLoadUpdated.AddListener(OnNextScreenViewLoadUpdated);
        } else {
            // Instant path: the old screen runs its exit hooks and is closed before the new one is
            // added, so the two never coexist on screenLayer.
            string fromScreen = string.Empty;
            if (_currentScreenView) {
                fromScreen = _currentScreenView.viewName;
                _currentScreenView.OnExitBegin();
                _currentScreenView.OnExitEnd();
                CloseView(_currentScreenView);
            }
            _currentScreenView = AddViewToLayer(screenLayer, AY_ViewType.Screen, viewName, 1f) as AY_ScreenView;
            string toScreen = _currentScreenView.viewName;

            _currentScreenView.OnLoad(args);
            _currentScreenView.OnEnterBegin();
            _currentScreenView.OnEnterEnd();
            TrySetEnable();

            UpdateADBanner(_currentScreenView);
            AY_AdsUtils.ShowInterstitialOnScreen(fromScreen, toScreen);
        }   
        // The enter event is tracked when the change begins, on both paths.
        AY_GTA.TrackeventScreenEnter(viewName);
    }

    public string GetCurrScreenName(){
        return _currentScreenView ? _currentScreenView.viewName : null;
    }
    
    public AY_ScreenView GetCurrScreen(){
        return _currentScreenView;
    }

    /// <summary>
    /// Uses the predefined "screenForward" effect: slide to left, 0.5 s, easeInSine.
    /// </summary>
    public void GotoScreenForward(string viewName , object args = null){
        GotoScreen(viewName,  AY_Tween.Hash("name", "screenForward"), args);
    }

    public void GotoScreenBack(string viewName, object args = null){
        GotoScreen(viewName, AY_Tween.Hash("name", "screenBack"), args);
    }

    #endregion Goto_Screen_Impl

    #region Manage_Dialogs_Impl

    /// <summary>
    /// True while any dialog is still animating in or out; TrySetEnable waits on this.
    /// </summary>
    private bool IsDlgOpeningOrClosing() {
        bool retbool = false;
        for (int i = 0; i < dlgList.Count; i++) {
            if (dlgList[i].isClosing || dlgList[i].isOpening) {
                retbool = true;
                break;
            }
        }
        return retbool;
    }

    /// <summary>
    /// Counts modal dialogs in the list, including one that is currently closing.
    /// </summary>
    private int GetIsModalDlgCount(){
        int count = 0;
        for(int i=0; i< dlgList.Count; i++){
            if(dlgList[i].isModal){
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Searches from the top of the stack, so when the same dialog name is open twice the most
    /// recent one is returned; returns -1 when none is found.
    /// </summary>
    private int GetDialogIndex(string name) {
        int count = dlgList.Count;
        int index = -1;
        if (dlgList.Count == 0) {
            return index;
        }
        for (int i = count - 1; i >= 0; i--) {
            if (dlgList[i].key == name) {
                index = i;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Matches by view reference, so it finds the group even when two dialogs share a name.
    /// </summary>
    private DialogGroup GetDialogGroup(AY_DialogView dlgView) {
        DialogGroup retObj = null;
        foreach (DialogGroup group in dlgList) {
            if (group.view == dlgView) {
                retObj = group;
                break;
            }
        }
        return retObj;
    }

    /// <summary>
    /// Only HUDs whose GameObject name appears in popupDisableHudList change; the others keep their
    /// interactable state.
    /// </summary>
    private void SetDisableHudsInteractable(bool interactable) {
        if (hudViewList.Count < 1) {
            return;
        }
        List<AY_HudView> disableHudViewList = new List<AY_HudView>();
        foreach (AY_HudView hudView in hudViewList) {
            if (popupDisableHudList.IndexOf(hudView.name) > -1) {
                disableHudViewList.Add(hudView);
            }
        }
        foreach (AY_HudView hudView in disableHudViewList) {
            hudView.interactable = interactable;
        }
    }

    /// <summary>
    /// Finishes closing a dialog passed in as its DialogGroup. It runs OnExitEnd, clears the
    /// closing flag, closes the view and drops the group from dlgList. When dlgList is empty the
    /// HUDs that dialogs disable are released. Otherwise the remaining overlay is repositioned at
    /// the end of the frame.
    /// </summary>
    private void OnDlgCloseComplete(object args) {
        // The view now underneath is taken from the list before removal: the second-to-top dialog,
        // or the screen when this was the only dialog.
        AY_UIView nextView = _currentScreenView;
        if (dlgList.Count > 1) {
            nextView = dlgList[dlgList.Count-2].view;
        }
        DialogGroup dlgGroup = args as DialogGroup;
        string closedDialog = dlgGroup.view.viewName;
        dlgGroup.view.OnExitEnd();
        dlgGroup.isClosing = false;
        CloseView(dlgGroup.view);
        dlgList.Remove(dlgGroup);
        if (dlgList.Count <= 0) {
            SetDisableHudsInteractable(true);
        } else {
            StartCoroutine(FinishSetOverlayDepth());
        }
        TrySetEnable();
        UpdateADBanner(nextView);

        AY_AdsUtils.ShowInterstitialOnDialog(closedDialog, false);
    }

    #region Manage_Dialogs_Impl_Close_Dialog
   

    /// <summary>
    /// Closes the dialog at index. An animated close transitions from the dialog back to the
    /// current screen, and OnDlgCloseComplete runs when it ends. An instant close calls
    /// OnDlgCloseComplete at once. Out-of-range indices do nothing.
    /// </summary>
    public void CloseDialog(int index, Hashtable effectArgs) {
        if (index < 0 || index > dlgList.Count - 1) {
            return;
        }
        DialogGroup closingGroup = dlgList[index];
        closingGroup.isClosing = true;
        if (effectArgs == null) {
            effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        if (effectArgs.ContainsKey("name")) {
            effectArgs = GetPredefineEffect(effectArgs["name"].ToString());
        }
        // The banner target is read from the top of the stack, not from index.
        AY_UIView nextView = _currentScreenView;
        if (dlgList.Count > 1) {
            nextView = dlgList[dlgList.Count-2].view;
        }
        // Moves the closing dialog's overlay down to the nearest other modal dialog from the top,
        // so a single overlay object keeps covering what lies below the remaining modal.
        System.Action transitOverlayIfNextModalExist = () => {
            for (int i = dlgList.Count - 1; i > -1; i--) {
                if (dlgList[i].isModal && dlgList[i] != closingGroup) {
                    dlgList[i].overlay = closingGroup.overlay;
                    closingGroup.overlay = null;
                    break;
                }
            }
        };
        // SetDisable is called only for animated closes; an instant close runs the completion at
        // once, and that ends in TrySetEnable.
        if (IsValidEffectArgs(effectArgs)) {
            SetDisable();
            closingGroup.view.OnExitBegin();
            if (effectArgs.Contains("enteranim") || effectArgs.Contains("exitanim")) {
                AY_TransitionEffect.TransitWithViewAnim(closingGroup.view.gameObject, _currentScreenView.gameObject, true, effectArgs, OnDlgCloseComplete, closingGroup);
            } else {
                AY_TransitionEffect.Transit(closingGroup.view.gameObject, _currentScreenView.gameObject, 1, effectArgs, OnDlgCloseComplete, closingGroup);
            }
            // close overlay
            if (closingGroup.isModal && closingGroup.overlay != null) {
                // The count still includes the closing dialog, so at least 2 means another modal
                // dialog remains to take the overlay. Example: with stack [A modal, B modal +
                // overlay], closing B gives the overlay to A.
                if (GetIsModalDlgCount() >= 2) { // hide
                    transitOverlayIfNextModalExist();
                } else { // close
                    closingGroup.overlay.Close();
                    closingGroup.overlay = null;
                }
            }
        } else {
            // close overlay
            if (closingGroup.isModal && closingGroup.overlay != null) {
                if (GetIsModalDlgCount() >= 2) { // hide
                    transitOverlayIfNextModalExist();
                } else { // close
                    closingGroup.overlay.CloseNow();
                    closingGroup.overlay = null;
                }
            }
            OnDlgCloseComplete(closingGroup);
        }
    }

    /// <summary>
    /// Closes from the top down with no effect, so each close completes and removes its entry
    /// before the next lower index is used.
    /// </summary>
    public void CloseAllDialog() {
        int count = dlgList.Count;
        for (int i = count - 1; i >= 0; i--) {
            CloseDialog(i, AY_EffectType.None);
        }
    }

    public void CloseCurrDialog(AY_EffectType effectType = AY_EffectType.None) {
        if (dlgList.Count < 1) {
            return;
        }
        // Closes by name; GetDialogIndex searches from the end, so this resolves to the top entry
        // even if a lower dialog has the same name.
        CloseDialog(dlgList[dlgList.Count - 1].key, effectType);
    }

    public void CloseCurrDialog(Hashtable effectArgs) {
        if (dlgList.Count < 1) {
            return;
        }
        CloseDialog(dlgList[dlgList.Count - 1].key, effectArgs);
    }

    public void CloseCurrDialogByDef() {
        CloseCurrDialog(AY_Tween.Hash("name", "dialogClose"));
    }

    public void CloseDialog(string viewName, AY_EffectType effectType = AY_EffectType.None) {
        CloseDialog(GetDialogIndex(viewName), effectType);
    }

    public void CloseDialog(string viewName, Hashtable effectArgs) {
        CloseDialog(GetDialogIndex(viewName), effectArgs);
    }

    public void CloseDialog(int index, AY_EffectType effectType = AY_EffectType.None) {
        if (index < 0 || index > dlgList.Count - 1) {
            return;
        }
        CloseDialog(index, AY_Tween.Hash("effect", effectType)); 
    }
    #endregion Manage_Dialogs_Impl_Close_Dialog

    /// <summary>
    /// Waits for the end of the frame, then places the topmost group's overlay second from the end
    /// of its parent. Example: dialogLayer children [Overlay, DlgA, DlgB] give childCount 3 and
    /// index 1, so DlgB ends up above the overlay and DlgA below it.
    /// </summary>
    private IEnumerator FinishSetOverlayDepth() {
        yield return new WaitForEndOfFrame();
        for (int i = dlgList.Count - 1; i > -1; i--) {
            if (dlgList[i].overlay != null) {
                Transform overlayTrans = dlgList[i].overlay.transform;
                overlayTrans.SetSiblingIndex(overlayTrans.parent.childCount-2);
                break;
            } 
        }
    }

    /// <summary>
    /// Reuses the topmost existing overlay by taking it away from its current group, so overlays
    /// are passed up the stack rather than stacked. A new full-size overlay on dialogLayer is built
    /// only when no group holds one.
    /// </summary>
    private ModalOverlay AddOverlay() {
        ModalOverlay overlay = null;
        ModalOverlay retObj = null;
        if (dlgList.Count > 0) {
            for (int i = dlgList.Count - 1; i > -1; i--) {
                if (dlgList[i].overlay != null) {
                    overlay = dlgList[i].overlay;
                    dlgList[i].overlay = null;
                    break;
                }
            }
            if (overlay != null) {
                retObj = overlay;
            }
        }
        if (retObj == null) {
            GameObject overlayGo = new GameObject("Overlay");
            overlayGo.transform.SetParent(dialogLayer.transform);
            overlayGo.AddComponent<RectTransform>();
            AY_ViewUtil.TransformFullParent(overlayGo.transform as RectTransform);
            Hashtable args = null;
            // Blur and BlurZoomOut both use BlurZoomOutOverlay, with "zoomout" true only for
            // BlurZoomOut. Any other type gets SolidColorOverlay with null args.
            if (modalOverlayDef.type == ModalOverlayType.BlurZoomOut || modalOverlayDef.type == ModalOverlayType.Blur) {
                args = new Hashtable();
                args["zoomout"] = true;
                retObj = overlayGo.AddComponent<BlurZoomOutOverlay>();
                if (modalOverlayDef.type == ModalOverlayType.Blur) {
                    args["zoomout"] = false;
                }
            } else {
                retObj = overlayGo.AddComponent<SolidColorOverlay>();
            }
            retObj.Init(this, args);
        }
        return retObj;
    }

    /// <summary>
    /// Final step of an animated open: clears the opening flag so TrySetEnable can re-enable input,
    /// then reports the opened dialog.
    /// </summary>
    private void OnDlgOpenComplete(DialogGroup dlgGroup) {
        dlgGroup.view.OnEnterEnd();
        dlgGroup.isOpening = false;
        TrySetEnable();

        AY_AdsUtils.ShowInterstitialOnDialog(dlgGroup.view.viewName, true);
    }

    /// <summary>
    /// Starts the enter transition from the current screen to the dialog once the dialog reports it
    /// has loaded; the listener is removed so this happens only once.
    /// </summary>
    private void OnDlgViewLoadUpdated(AY_View v) {
        DialogGroup dlgGroup = GetDialogGroup(v as AY_DialogView);
        dlgGroup.view.onLoadUpdated.RemoveListener(OnDlgViewLoadUpdated);
        dlgGroup.view.OnEnterBegin();
        WaitForFramesDo(m_EffectPrepareFrame, () => {
            dlgGroup.view.alpha = 1f;       
            // the enter effect args must be settint to the enter animation and effect
            if (dlgGroup.effectArgs.Contains("enteranim") || dlgGroup.effectArgs.Contains("exitanim")) {
                AY_TransitionEffect.TransitWithViewAnim(_currentScreenView.gameObject, dlgGroup.view.gameObject, true, dlgGroup.effectArgs, (object args) => {
                    OnDlgOpenComplete(dlgGroup);
                });
            } else {
                AY_TransitionEffect.Transit(_currentScreenView.gameObject, dlgGroup.view.gameObject, 2, dlgGroup.effectArgs, (object args) => {
                    OnDlgOpenComplete(dlgGroup);
                });
            }
        });
    }

    #region Manage_Dialogs_Impl_Popup_Dialog

    /// <summary>
    /// Opens a dialog on top of the stack. HUDs listed in popupDisableHudList are disabled first. A
    /// modal dialog receives the shared overlay. The view is added invisible and loaded, and its
    /// group is pushed with isOpening set before input is disabled.
    /// </summary>
    private void DoPopupDialog(string viewName, bool modal, Hashtable effectArgs, object args = null) {
        if (effectArgs == null) {
            effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        if (effectArgs.ContainsKey("name")) {
            effectArgs = GetPredefineEffect(effectArgs["name"].ToString());
        }
        SetDisableHudsInteractable(false);
        ModalOverlay overlay = null;
        if (modal) {
            overlay = AddOverlay();
        }
        AY_DialogView dlgView = AddViewToLayer(dialogLayer, AY_ViewType.Dialog, viewName, 0f) as AY_DialogView;
        // Overlay depth is fixed at the end of the frame, after the new dialog view has become the
        // last child of dialogLayer.
        StartCoroutine(FinishSetOverlayDepth());
        dlgView.OnLoad(args);
        DialogGroup dlgGroup = new DialogGroup(viewName, modal, overlay, dlgView, effectArgs);
        dlgGroup.isOpening = true;
        dlgList.Add(dlgGroup);
        SetDisable();

        UpdateADBanner(dlgView);
        // Animated opens wait for onLoadUpdated; instant opens run OnEnterBegin and OnEnterEnd and
        // clear isOpening in this call.
        if (IsValidEffectArgs(effectArgs)) {
            dlgView.onLoadUpdated.AddListener(OnDlgViewLoadUpdated);
        } else {
            dlgView.OnEnterBegin();
            dlgView.alpha = 1f;
            dlgView.OnEnterEnd();
            dlgGroup.isOpening = false;
            TrySetEnable();
        }
    }


    /// <summary>
    /// Modal open: a darkening or blurring overlay is placed under the dialog.
    /// </summary>
    public void PopupDialog(string viewName, Hashtable effectArgs, object args = null) {
        DoPopupDialog(viewName, true, effectArgs, args);
    }

    public void PopupDialog(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null) {
        DoPopupDialog(viewName, true, AY_Tween.Hash("effect", effectType), args);
    }

    public void PopupDialogByDef(string viewName, object args = null) {
        DoPopupDialog(viewName, true, AY_Tween.Hash("name", "dialogOpen"), args);
    }
    #endregion Manage_Dialogs_Impl_Popup_Dialog


    #region if_Do_Not_Need_Model_Dialog

    /*
        if when popup dialog , don't want to generate mask, that is do not need to model
    */
    public void PopupDialogNonModal(string viewName, Hashtable effectArgs, object args = null) {
        // Same as the modal version but no overlay is created or moved.
        DoPopupDialog(viewName, false, effectArgs, args);
    }

    public void PopupDialogNonModal(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null) {
        DoPopupDialog(viewName, false, AY_Tween.Hash("effect", effectType), args);
    }

    public void PopupDialogNonModalByDef(string viewName, object args = null) {
        DoPopupDialog(viewName, false, AY_Tween.Hash("name", "dialogOpen"), args);
    }
    #endregion

    public int GetDialogCount() {
        return dlgList.Count;
    }

    /// <summary>
    /// Name of the topmost dialog, or null when no dialog is open.
    /// </summary>
    public string GetCurrDialogName() {
        return (dlgList.Count > 0) ? dlgList[dlgList.Count - 1].key : null;
    }

    public AY_DialogView GetDialog(string viewName) {
        return GetDialog(GetDialogIndex(viewName));
    }

    public AY_DialogView GetDialog(int index) {
        if (index < 0 || index > dlgList.Count - 1) {
            return null;
        }
        return dlgList[index].view as AY_DialogView;
    }

    #endregion Manage_Dialogs_Impl

    #region Manage_Huds_Impl

    public void AddHud(string viewName, AY_EffectType effectType = AY_EffectType.None, object args = null) {
        AddHud(viewName, AY_Tween.Hash("effect", effectType), args);
    }

    /// <summary>
    /// Adds the HUD to the end of hudViewList before any transition, so it counts as the current
    /// HUD immediately. Animated HUDs transition from the current screen to the HUD, which requires
    /// a current screen. Without an effect, the HUD becomes visible and both enter hooks run at
    /// once.
    /// </summary>
    public void AddHud(string viewName, Hashtable effectArgs, object args = null) {
        if (effectArgs == null) {
            effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        if (effectArgs.ContainsKey("name")) {
            effectArgs = GetPredefineEffect(effectArgs["name"].ToString());
        }
        AY_HudView hudView = AddViewToLayer(hudLayer, AY_ViewType.Hud, viewName, 0f) as AY_HudView;
        hudView.OnLoad(args);
        hudViewList.Add(hudView);
        if (IsValidEffectArgs(effectArgs)) {
            hudView.OnEnterBegin();
            hudView.alpha = 1f;
            AY_TransitionEffect.Transit(_currentScreenView.gameObject, hudView.gameObject, 2, effectArgs, OnHudOpenComplete);
        } else {
            hudView.alpha = 1f;
            hudView.OnEnterBegin();
            hudView.OnEnterEnd();
        }
    }

    /// <summary>
    /// Calls OnEnterEnd on whichever HUD is last in hudViewList when the transition finishes.
    /// </summary>
    private void OnHudOpenComplete(object args) {
        hudViewList[hudViewList.Count-1].OnEnterEnd();
    }

    public string GetCurrentHudName() {
        return (hudViewList.Count > 0) ? hudViewList[hudViewList.Count - 1].viewName : null;
    }

    /// <summary>
    /// Removes from the end with no effect, so each removal completes before the next lower index
    /// is used.
    /// </summary>
    public void RemoveAllHud() {
        int count = hudViewList.Count;
        for (int i = count - 1; i >= 0; i--) {
            RemoveHud(i, AY_EffectType.None);
        }
    }

    public void RemoveLastHud(AY_EffectType effectType = AY_EffectType.None) {
        if (hudViewList.Count > 0) {
            RemoveHud(hudViewList.Count - 1, effectType);
        }
    }

    public void RemoveLastHud(Hashtable effectArgs) {
        if (hudViewList.Count > 0) {
            RemoveHud(hudViewList.Count - 1, effectArgs);
        }
    }

    public void RemoveHud(string viewName, AY_EffectType effectType = AY_EffectType.None) {
        RemoveHud(GetHudIndex(viewName), effectType);
    }

    public void RemoveHud(string viewName, Hashtable effectArgs) {
        RemoveHud(GetHudIndex(viewName), effectArgs);
    }

    public void RemoveHud(AY_HudView view, AY_EffectType effectType = AY_EffectType.None) {
        RemoveHud(GetHudIndex(view.viewName), effectType);
    }

    public void RemoveHud(AY_HudView view, Hashtable effectArgs) {
        RemoveHud(GetHudIndex(view.viewName), effectArgs);
    }

    /// <summary>
    /// Removes the HUD at index, either animated back toward the current screen or at once. Both
    /// paths end in OnHudCloseComplete, which closes the view and drops it from the list.
    /// Out-of-range indices do nothing.
    /// </summary>
    public void RemoveHud(int index, Hashtable effectArgs) {
        if (index < 0 || index > hudViewList.Count - 1) {
            return;
        }
        hudClosingIndex = index;
        AY_HudView hudView = hudViewList[index];
        if (effectArgs == null) {
            effectArgs = AY_Tween.Hash("effect", AY_EffectType.None);
        }
        if (effectArgs.ContainsKey("name")) {
            effectArgs = GetPredefineEffect(effectArgs["name"].ToString());
        }
        if (IsValidEffectArgs(effectArgs)) {
            hudView.OnExitBegin();
            AY_TransitionEffect.Transit(hudView.gameObject, _currentScreenView.gameObject, 1, effectArgs, OnHudCloseComplete, hudView);
        } else {
            OnHudCloseComplete(hudView);
        }
    }

    public void RemoveHud(int index, AY_EffectType effectType = AY_EffectType.None) {
        if (index < 0 || index > hudViewList.Count - 1) {
            return;
        }
        RemoveHud(index, AY_Tween.Hash("effect", effectType));
    }

    /// <summary>
    /// The HUD is removed by reference, so its index at removal time does not matter.
    /// </summary>
    private void OnHudCloseComplete(object args) {
        AY_HudView hudView = args as AY_HudView;
        hudView.OnExitEnd();
        CloseView(hudView);
        hudViewList.Remove(hudView);
    }

    public AY_HudView GetHud(int index) {
        if (index < 0 || index > hudViewList.Count - 1) {
            return null;
        }
        return hudViewList[index];
    }

    public AY_HudView GetHud(string viewName) {
        return GetHud(GetHudIndex(viewName));
    }

    /// <summary>
    /// Searches from the start, so among HUDs with the same name the first one added is found;
    /// returns -1 when none matches.
    /// </summary>
    public int GetHudIndex(string viewName) {
        int count = hudViewList.Count;
        for (int i = 0; i < count; i++) {
            if (viewName == hudViewList[i].viewName) {
                return i;
            }
        }
        return -1;
    }

    public bool HasHud(string viewName) {
        return GetHudIndex(viewName) == -1 ? false : true;
    }

    public int GetHudCount() {
        return hudViewList.Count;
    }

    public void DefAddHud(string viewName, object args = null)
    {
        AddHud(viewName, AY_Tween.Hash("name", "hudOpen"), args);
    }

    public void DefRemoveHud(string viewName)
    {
        RemoveHud(viewName, AY_Tween.Hash("name", "hudClose"));
    }

    #endregion Manage_Huds_Impl

    #region Manage_Loading_Hud_Impl

    /// <summary>
    /// Sets the flag before creating the view, then adds the "LoadingHud" view to the loading layer
    /// through main, invisible and inactive until opened.
    /// </summary>
    private static void InitLoadingHud(){
        loadingHudInit = true;
        GameObject loadingLayerGo = main.GetLayer("loading");


        loadingInstance = main.AddViewToLayer(loadingLayerGo, AY_ViewType.Loading, "LoadingHud", 0f) as AY_HudView;

        loadingInstance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates the loading HUD on first use, then shows or hides it. cancelTime and the Android
    /// back flag reach the view only when it is opened.
    /// </summary>
    public static void SetLoadingHud(bool ifOpen, float cancelTime = 8f, bool ifAllowAndroidBackDirectly = false) {
        if(!loadingHudInit){
            InitLoadingHud();
        }
        if (ifOpen) {
            OpenLoadingHud(cancelTime, ifAllowAndroidBackDirectly);
        } else {
            CloseLoadingHud();
        }
    }

    /// <summary>
    /// Each open re-enables the view and calls OnLoad again with a dictionary holding "cancel_time"
    /// and "allow_android_back_directly", then makes it visible.
    /// </summary>
    private static void OpenLoadingHud(float cancelTime, bool ifAllowAndroidBackDirectly) {
        loadingInstance.SetEnable();
        loadingInstance.gameObject.SetActive(true);
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("cancel_time", cancelTime);
        dict.Add("allow_android_back_directly", ifAllowAndroidBackDirectly);
        loadingInstance.OnLoad(dict);
        loadingInstance.alpha = 1f;
    }

    /// <summary>
    /// Only deactivates the view; it is not closed, so the next open reuses the same instance.
    /// </summary>
    private static void CloseLoadingHud() {
        loadingInstance.gameObject.SetActive(false);
    }

    #endregion Manage_Loading_Hud_Impl


    #region Manage_Message_Impl

    /// <summary>
    /// Finds the finished message view by its unique name, detaches and closes it, then shows the
    /// oldest waiting message, if any. This keeps one message on screen at a time.
    /// </summary>
    private void onMsgAnimComplete(string msgViewName) {
        IAY_MessageView msgView = null;
        foreach(IAY_MessageView listedView in msgViewList){
            if((listedView as AY_View).viewName == msgViewName){
                msgView = listedView;
                break;
            }
        }
        
        msgView.onAnimComplete.RemoveListener(onMsgAnimComplete);
        msgViewList.Remove(msgView);
        CloseView(msgView as AY_View);
        if (stackedMsgEntityList.Count > 0) {
            MessageEntity msgEntity = stackedMsgEntityList[0];
            stackedMsgEntityList.Remove(msgEntity);
            DoPopupMessage(msgEntity);
        }
    }

    /// <summary>
    /// Loads the "&lt;kind&gt;Message" view and renames it with a running id so each instance is
    /// unique. Example: kind "Info" with msgViewId 3 loads InfoMessage and names it
    /// "InfoMessage_3". onMsgAnimComplete later finds the view by that name.
    /// </summary>
    private void DoPopupMessage(MessageEntity msgEntity) {
        msgViewId++;
        GameObject layer = GetLayer("msg");
        IAY_MessageView msgView = main.AddViewToLayer(layer, AY_ViewType.Message, msgEntity.kind + "Message") as IAY_MessageView;
        (msgView as AY_View).SetViewName(msgEntity.kind + "Message_" + msgViewId);
        msgViewList.Add(msgView);
        msgView.Show(msgEntity.msg, msgEntity.title, msgEntity.args );
        msgView.onAnimComplete.AddListener(onMsgAnimComplete);
    }

    /// <summary>
    /// Queues the message when a message view is already showing, otherwise shows it at once.
    /// </summary>
    public void PopupMessage(string kind, string msg, string title = null, object args = null) {
        MessageEntity msgEntity = new MessageEntity(kind, msg, title, args);
        if (msgViewList.Count > 0) {
            stackedMsgEntityList.Add(msgEntity);
        } else {
            DoPopupMessage(msgEntity);
        }
    }

    /// <summary>
    /// Shows the message.
    /// </summary>
    /// <param name="kind">Kind.</param>
    /// <param name="msg">Message.</param>
    /// <param name="title">Title.</param>
    /// <param name="args">using "args as Hashtable" as the arg implement is a better choise</param>
    public static void ShowMessage(string kind, string msg, string title = null, object args = null){
        // Static entry point that goes through the main manager, so it needs a manager tagged
        // viewroot that has been initialised.
        main.PopupMessage(kind, msg, title, args);
    }

    #endregion

    #region Event_Dispatcher_Impl
    /// <summary>
    /// Sends the event with null data.
    /// </summary>
    public void Dispatch(object eventType) {
        Dispatch(eventType, null);
    }
    
    public void Dispatch(object eventType, object data) {
        dispatcher.Dispatch(eventType, data);
    }

    public void AddListener(object eventType, RalbeVex.Public.AY_EventHandler handler) {
        dispatcher.AddListener(eventType, handler);
    }

    public void AddListener(object eventType, RalbeVex.Public.AY_EmptyHandler handler) {
        dispatcher.AddListener(eventType, handler);
    }

    public void RemoveListener(object eventType, RalbeVex.Public.AY_EventHandler handler) {
        dispatcher.RemoveListener(eventType, handler);
    }

    public void RemoveListener(object eventType, RalbeVex.Public.AY_EmptyHandler handler) {
        dispatcher.RemoveListener(eventType, handler);
    }

    // Only Using To Remove Listener When UnComming
    public void RemoveListenerOfObject(object obj) {
        dispatcher.RemoveListenerOfObject(obj);
    }

    public bool HasListener(object eventType, RalbeVex.Public.AY_EventHandler handler) {
        return dispatcher.HasListener(eventType, handler);
    }

    public bool HasListener(object eventType, RalbeVex.Public.AY_EmptyHandler handler) {
        return dispatcher.HasListener(eventType, handler);
    }

    public void UpdateListener(bool toAdd, object eventType, RalbeVex.Public.AY_EventHandler callback) {
        dispatcher.UpdateListener(toAdd, eventType, callback);
    }

    public void UpdateListener(bool toAdd, object eventType, RalbeVex.Public.AY_EmptyHandler callback) {
        dispatcher.UpdateListener(toAdd, eventType, callback);
    }

    #endregion

    /// <summary>
    /// Unity reports the Android back button as KeyCode.Escape. The key is handled here only when
    /// AY_RalbeVex.OnAndroidBack() returns false. It is sent to the topmost dialog, or the screen
    /// when no dialog is open.
    /// </summary>
    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape) && !AY_RalbeVex.OnAndroidBack()) {
            AY_View view = GetCurrScreenOrDialog();
            if (view != null) {
                // The view gets the event when the manager is interactable, or when the view
                // ignores its parent's interactable state.
                if (interactable || !interactable && view.ignoreParentInteractable) {
                    // The back press is ignored while any touch is active.
                    if(Input.touchCount>0)
                        return;
 
                    // SendMessage calls OnAndroidBack on every MonoBehaviour attached to the
                    // view's GameObject.
                    view.SendMessage("OnAndroidBack");
                }
            }
        }
    }
}


} // end namespace
