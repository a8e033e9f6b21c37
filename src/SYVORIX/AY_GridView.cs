/*
 * Shows a long list of items in a scrollable Unity UI panel and keeps views alive only for the
 * items currently in sight. Data lives in a ListCollection of GridItem objects, and each add,
 * insert, remove or clear through it calls OnCollectionChanged, which shifts the sorted selection,
 * recomputes the full content size and sets requestUpdateItems. Update then runs UpdateItems at
 * most once per frame. CalcInViewItems works out which indices the scroll position exposes, views
 * for indices that left are destroyed, views for new ones are created, and ItemPanel, which holds
 * just those views, is offset inside Content so its LayoutGroup places them where they belong.
 * Init must be called first to build the Viewport/Content/ItemPanel hierarchy and hook up the
 * ScrollRect and collection events, while item views report pointer events back to drive selection
 * and staggered enter and exit animations run in coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Assertions;
using System;
using RalbeVex.Utils;

namespace SYVORIX {
	public class AY_GridView: MonoBehaviour {
		/// <summary>
		/// Payload of a collection change: the position affected and the item added, inserted or
		/// removed; both keep their defaults of -1 and null when not given.
		/// </summary>
		public class ListChangedValue {
			public int index;
			public object data;

			public ListChangedValue(int index = -1, object data = null) {
				this.index = index;
				this.data = data;
			}
		}

		/// <summary>
		/// List that raises OnListChanged after each change made through it. The methods hide the
		/// List ones rather than override them, so calls made through a List&lt;T&gt; or IList
		/// reference, or methods such as AddRange, change the list without any event;
		/// _dataCollection has to be changed through this type for the grid to follow.
		/// </summary>
		public class ListCollection<T>: List<T> {
			public delegate void ListChanged(ListChangedKind kind, ListChangedValue value);
			public event ListChanged OnListChanged;
			new public void Add(T item) {
				base.Add(item);
				if(OnListChanged != null) {
					// After base.Add the new item sits at Count - 1, which is the index reported.
					ListChangedValue lcv = new ListChangedValue(Count - 1, item);
					OnListChanged(ListChangedKind.Add, lcv);
				}
			}

			new public void Insert(int index, T item) {
				base.Insert(index, item);
				if(OnListChanged != null) {
					ListChangedValue lcv = new ListChangedValue(index, item);
					OnListChanged(ListChangedKind.Insert, lcv);
				}
			}

			new public void RemoveAt(int index) {
				// Read before removal so listeners still receive the removed object.
				object item = this[index];
				base.RemoveAt(index);
				if(OnListChanged != null) {
					ListChangedValue lcv = new ListChangedValue(index, item);
					OnListChanged(ListChangedKind.Remove, lcv);
				}
			}

			new public void Remove(T item) {
				// An item not in the list gives IndexOf -1, and this[-1] then throws
				// ArgumentOutOfRangeException, so callers must pass an item that is present.
				this.RemoveAt(this.IndexOf(item));
			}

			new public void Clear() {
				base.Clear();
				if(OnListChanged != null) {
					// Clear reports a null value, so listeners must not read value for this kind.
					OnListChanged(ListChangedKind.Clear, null);
				}
			}
		}

		/// <summary>
		/// Concrete UnityEvent subclasses so Unity can serialize the listeners and show them in the
		/// Inspector.
		/// </summary>
		[Serializable]
		public class GridViewItemEvent : UnityEvent<GridItem> {
		}

		[Serializable]
		public class GridViewEvent : UnityEvent<int> {
		}

		/// <summary>
		/// How a scrollbar is shown: Auto hides it and expands the viewport when not needed, Show
		/// keeps it permanent, None leaves the ScrollRect's own setting as it is.
		/// </summary>
		public enum ScrollPolicy {
			None,
			Auto,
			Show,
		}

		public enum ListChangedKind {
			Add,
			Insert,
			Remove,
			Clear
		}

		[SerializeField]
		GameObject m_itemPrefab = null;

		/// <summary>
		/// When set, the vertical layout uses per-item heights from itemsMeasuredSize for content
		/// size, visibility, offsets and ScrollTo; horizontal and grid layouts always use
		/// m_itemSize.
		/// </summary>
		[SerializeField]
		bool m_UseMeasuredItemSize = false;

		/// <summary>
		/// Size of one item; also the grid cell size, the minimum size given to views without a
		/// layout element, and the scroll wheel step.
		/// </summary>
		[SerializeField]
		Vector2 m_itemSize = new Vector2(160.0f, 42.0f);

		[SerializeField]
		Vector2 m_spacing = new Vector2(10.0f, 10.0f);

		[SerializeField]
		RectOffset m_padding = null;

		[SerializeField]
		TextAnchor m_itemAlignment = TextAnchor.MiddleCenter;

		[SerializeField]
		ScrollPolicy m_horizontalScroll = ScrollPolicy.Auto;

		[SerializeField]
		ScrollPolicy m_verticalScroll = ScrollPolicy.Auto;

		[SerializeField]
		bool m_HasScrollRect = true;

		[SerializeField]
		bool m_ScrollEnabled = true;

		/// <summary>
		/// Scroll position used by CalcInViewItems, in ScrollRect terms where y = 1 is the top;
		/// kept in step by OnScrollChanged and set by ScrollTo.
		/// </summary>
		Vector2 normalizedPosition = Vector2.one;

		/// <summary>
		/// Row and column counts copied into layoutVertical and layoutHorizontal by InitView; the
		/// pair chooses the layout.
		/// </summary>
		[SerializeField]
		int m_layoutVertical = 0;

		[SerializeField]
		int m_layoutHorizontal = 1;

		float activeTime = 0.0f;

		[SerializeField]
		UnityEngine.UI.Scrollbar m_VerticalScrollbar;

		/// <summary>
		/// Measured size per item, index-aligned with _dataCollection; only maintained while
		/// m_UseMeasuredItemSize is set.
		/// </summary>
		List<Vector2> itemsMeasuredSize = new List<Vector2>();

		/// <summary>
		/// Size of the whole scrollable content as if every item were laid out, from
		/// CalcContentSize.
		/// </summary>
		Vector2 contentSize;

		Vector2 viewportSize = Vector2.zero;
		/// <summary>
		/// Size needed by just the in-view items, set by CalcInViewItems and used by SetViewsSize
		/// to size ItemPanel.
		/// </summary>
		Vector2 itemPreferredSizeAll = Vector2.zero;

		ScrollRect scrollRect = null;
		RectTransform viewport = null;
		RectTransform content = null;
		RectTransform itemPanel = null;
		RectMask2D viewportMask = null;
		/// <summary>
		/// Live views keyed by their data item; only items in view have an entry.
		/// </summary>
		Dictionary<GridItem, AY_GridItemViewBase> inViewItemObjectDict = new Dictionary<GridItem, AY_GridItemViewBase>();
		LayoutGroup layoutGroup = null;

		/// <summary>
		/// Hidden view instance that exists only so MeasureSize can be called when items are added.
		/// </summary>
		AY_GridItemViewBase typicalItemView = null;

		bool viewInited = false;
		/// <summary>
		/// Set by anything that changes data, size, scroll or layout; Update turns any number of
		/// requests in one frame into a single UpdateNow.
		/// </summary>
		bool requestUpdateItems = false;
		/// <summary>
		/// Set by ScrollTo until UpdateNow pushes normalizedPosition into the ScrollRect; while
		/// set, OnScrollChanged ignores ScrollRect reports.
		/// </summary>
		bool requestPosScrollRect = false;
		/// <summary>
		/// Indices of the items in view, ascending, rebuilt by CalcInViewItems.
		/// </summary>
		List<int> _inViewItemIndices = new List<int>();
		List<GridItem> _oldInViewItems = new List<GridItem>();

		int _layoutVertical = 0;
		int _layoutHorizontal = 1;
		/// <summary>
		/// Method names sent to item views with SendMessage; OnCommitData matches the protected
		/// method on AY_GridItemViewBase.
		/// </summary>
		string itemSelectMethodName = "OnItemSelect";
		string itemDeselectMethodName = "OnItemDeselect";
		string itemCommitDataMethodName = "OnCommitData";
		bool _allowMultipleSelection = false;
		/// <summary>
		/// Selected indices, kept ascending; the Remove and Insert handling in OnCollectionChanged
		/// relies on that order.
		/// </summary>
		int[] _selectedIndices = new int[0];
		/// <summary>
		/// When true, pressing on an item selects it, or toggles it when multiple selection is
		/// allowed.
		/// </summary>
		public bool allowSelectOnPointerDown = true;

		[SerializeField]
		public GridViewItemEvent onItemPointerClick = new GridViewItemEvent();

		[NonSerialized]
		public GridViewItemEvent onItemPointerEnter = new GridViewItemEvent();

		[NonSerialized]
		public GridViewItemEvent onItemPointerExit = new GridViewItemEvent();

		/// <summary>
		/// Raised just before a view whose item left the visible range is destroyed.
		/// </summary>
		[NonSerialized]
		public GridViewItemEvent onItemRemoveFromView = new GridViewItemEvent();

		/// <summary>
		/// Raised each time a view is created for an item, before the view receives its data.
		/// </summary>
		public GridViewItemEvent onItemCommit = new GridViewItemEvent();

		/// <summary>
		/// Raised with selectedIndex after every selection change.
		/// </summary>
		[SerializeField]
		public GridViewEvent onSelectChanged = new GridViewEvent();

		ListCollection<GridItem> _dataCollection = new ListCollection<GridItem>();

		bool _interactable = true;
		float _alpha = 1.0f;
		CanvasGroup _canvasGroup = null;

		/* Anim */

		[SerializeField] AnimParam m_AnimParam = new AnimParam();

		/// <summary>
		/// Handle of the running stagger coroutine, kept so it can be stopped before another
		/// starts.
		/// </summary>
		Coroutine enterTweenCoroutine = null;
		ItemAnimInfo enterItemAnimInfo = new ItemAnimInfo();

		Coroutine exitTweenCoroutine = null;
		ItemAnimInfo exitItemAnimInfo = new ItemAnimInfo();

		/// <summary>
		/// State of one staggered run: queue gathers views asked to animate this frame,
		/// waittingQueue holds views waiting their turn, and intervals holds the wait before each
		/// of them, index-aligned with waittingQueue.
		/// </summary>
		public class ItemAnimInfo {
			public float lastEnterDelay = 0f;
			public float lastUpdateTime = 0f;
			public List<AY_GridItemViewBase> queue = new List<AY_GridItemViewBase> ();
			public List<AY_GridItemViewBase> waittingQueue = new List<AY_GridItemViewBase> ();
			public List<float> intervals = new List<float> ();
		}

		private float easeOutSine(float start, float end, float value) {
			end -= start;
			return end * Mathf.Sin(value * (Mathf.PI / 2)) + start;
		}

		/// <summary>
		/// Sine ease-in from start to end as value goes 0..1, rising slowly first. Example: start
		/// 0, end 0.08, value 0.5 gives 0.08 - 0.08 * cos(pi/4) ≈ 0.0234.
		/// </summary>
		private float easeInSine(float start, float end, float value) {
			end -= start;
			return -end * Mathf.Cos(value * (Mathf.PI / 2)) + end + start;
		}

		private void AddToEnterAnimQueue(AY_GridItemViewBase itemView) {
			// A view is queued once per run, and InitForEnterAnim puts it in its hidden start
			// state at once so it does not show before its turn.
			if (enterItemAnimInfo.queue.IndexOf (itemView) < 0) {
				enterItemAnimInfo.queue.Add (itemView);
				itemView.InitForEnterAnim ();
			}
		}

		private void AddToExitAnimQueue(AY_GridItemViewBase itemView) {
			if (exitItemAnimInfo.queue.IndexOf (itemView) < 0) {
				exitItemAnimInfo.queue.Add (itemView);
			}
		}

		/// <summary>
		/// Plays queued enter animations one at a time, waiting the head's interval before each; a
		/// view destroyed or disabled meanwhile is skipped but still dequeued so intervals stay
		/// aligned with views.
		/// </summary>
		private IEnumerator DoItemEnterTween() {
			while (enterItemAnimInfo.waittingQueue.Count > 0) {
				yield return new WaitForSeconds (enterItemAnimInfo.intervals [0]);
				
				if (enterItemAnimInfo.waittingQueue.Count > 0) {
					AY_GridItemViewBase cell = enterItemAnimInfo.waittingQueue [0];
					if (cell != null && cell.isActiveAndEnabled) {
						enterItemAnimInfo.waittingQueue [0].PlayEnterAnim ();
					}
					enterItemAnimInfo.waittingQueue.RemoveAt (0);
					enterItemAnimInfo.intervals.RemoveAt (0);
				}
			}
			// Cleared on normal completion; after a StopCoroutine the old handle stays, and it is
			// only ever passed to StopCoroutine again.
			enterTweenCoroutine = null;
		}

		/// <summary>
		/// Same as DoItemEnterTween for the exit queue, calling PlayExitAnim.
		/// </summary>
		private IEnumerator DoItemExitTween() {
			while (exitItemAnimInfo.waittingQueue.Count > 0) {
				yield return new WaitForSeconds (exitItemAnimInfo.intervals [0]);

				if (exitItemAnimInfo.waittingQueue.Count > 0) {
					AY_GridItemViewBase cell = exitItemAnimInfo.waittingQueue [0];
					if (cell != null && cell.isActiveAndEnabled) {
						exitItemAnimInfo.waittingQueue [0].PlayExitAnim ();
					}
					exitItemAnimInfo.waittingQueue.RemoveAt (0);
					exitItemAnimInfo.intervals.RemoveAt (0);
				}
			}
			exitTweenCoroutine = null;
		}

		/// <summary>
		/// Runs every frame and turns views queued this frame into a new staggered run, with enter
		/// requests taking precedence over exit ones. If more than one view is still waiting from
		/// an earlier run, they move to the front of the new run and are re-timed; a single waiting
		/// view keeps its place and interval and the new views follow it. The matching coroutine is
		/// then restarted.
		/// </summary>
		private void UpdateItemsAnim() {
			ItemAnimInfo animInfo = null;
			if (enterItemAnimInfo.queue.Count > 0) {
				animInfo = enterItemAnimInfo;
			} else if (exitItemAnimInfo.queue.Count > 0) {
				animInfo = exitItemAnimInfo;
			}

			if (animInfo != null) {
				bool inWaiting = (animInfo.waittingQueue.Count > 0);

				List<AY_GridItemViewBase> beginQueue = new List<AY_GridItemViewBase> ();
				if (animInfo.waittingQueue.Count > 1) {
					for (int i = 0; i < animInfo.waittingQueue.Count; i++) {
						beginQueue.Add (animInfo.waittingQueue [i]);
					}
					animInfo.waittingQueue.Clear ();
					animInfo.intervals.Clear ();
				}
				for (int i = 0; i < animInfo.queue.Count; i++) {
					beginQueue.Add (animInfo.queue [i]);
				}

				// The total spread grows by 0.04 s per newly queued view, and each view's
				// cumulative delay follows easeInSine over its position, so early gaps are short
				// and later ones longer. Example: two new views give a spread of 0.08 s,
				// cumulative delays 0.0234 and 0.08, and intervals 0.0234 and 0.0566.
				float deltaDelay = animInfo.queue.Count * 0.04f;
				float per, lastDelay = 0.0f;
				for (int i = 0; i < beginQueue.Count; ++i) {
					per = ((float)(i + 1)) / beginQueue.Count;	
					animInfo.waittingQueue.Add (beginQueue [i]);
					float interval = easeInSine (0.0f, deltaDelay, per);
					// Stored as differences, because the coroutine waits each interval after the
					// previous view has started.
					animInfo.intervals.Add (interval - lastDelay);
					lastDelay = interval;
				}

				if (enterItemAnimInfo.queue.Count > 0) {
					if (enterTweenCoroutine != null) {
						StopCoroutine (enterTweenCoroutine);
					}
					enterTweenCoroutine = StartCoroutine (DoItemEnterTween ());
				} else if (exitItemAnimInfo.queue.Count > 0) {
					if (exitTweenCoroutine != null) {
						StopCoroutine (exitTweenCoroutine);
					}
					exitTweenCoroutine = StartCoroutine(DoItemExitTween ());
				}

				// Emptied so the same views are not scheduled again next frame.
				animInfo.queue.Clear ();
			}
		}

		/// <summary>
		/// Cancels any exit run and queues every current in-view view for the enter animation; the
		/// run starts in the next Update through UpdateItemsAnim.
		/// </summary>
		public void PlayItemsEnterAnim() {
			if (exitTweenCoroutine != null) {
				StopCoroutine (exitTweenCoroutine);
			}
			exitItemAnimInfo.waittingQueue.Clear ();
			exitItemAnimInfo.intervals.Clear ();
			exitItemAnimInfo.queue.Clear ();

			if (_inViewItemIndices.Count < 1) {
				return;
			}
			for (int i = 0; i < _inViewItemIndices.Count; ++i) {
				AY_GridItemViewBase item = this.ItemToView (GetItem (_inViewItemIndices [i]));
				if (item != null) {
					AddToEnterAnimQueue (item);
				}
			}
		}

		/// <summary>
		/// Disables scrolling, cancels any enter run and queues the in-view views for exit in
		/// reverse order, so the last visible item leaves first. Scrolling stays off until
		/// scrollRect.enabled is set again, for example through SetScrollRectEnabled.
		/// </summary>
		public void PlayItemsExitAnim() {
			if (scrollRect != null) {
				scrollRect.enabled = false;
			}

			if (enterTweenCoroutine != null) {
				StopCoroutine (enterTweenCoroutine);
			}
			enterItemAnimInfo.waittingQueue.Clear ();
			enterItemAnimInfo.intervals.Clear ();
			enterItemAnimInfo.queue.Clear ();

			if (_inViewItemIndices.Count < 1) {
				return;
			}
			for (int i = _inViewItemIndices.Count - 1; i >= 0; --i) {
				AY_GridItemViewBase item = this.ItemToView (GetItem (_inViewItemIndices [i]));
				if (item != null) {
					AddToExitAnimQueue (item);
				}
			}
		}

		/* / Anim */

		public Vector2 itemSize {
			get {
				return m_itemSize;
			}
		}

		public Vector2 spacing {
			get {
				return m_spacing;
			}
		}

		public RectOffset padding {
			get {
				return m_padding;
			}
		}

		public bool scrollEnabled {
			get {
				return m_ScrollEnabled;
			}
			// A new value is applied to the ScrollRect at once, which also recomputes the axes
			// that may scroll.
			set {
				if (m_ScrollEnabled != value) {
					m_ScrollEnabled = value;
					SetScrollRectEnabled();
				}
			}
		}

		/// <summary>
		/// Must run once before the grid is used: builds the hierarchy, starts listening to the
		/// collection and asks for a first item update. Each further call adds another
		/// OnCollectionChanged handler while InitView does nothing.
		/// </summary>
		public void Init() {
			InitView ();
			_dataCollection.OnListChanged += this.OnCollectionChanged;
			requestUpdateItems = true;
		}

		/// <summary>
		/// Builds one inactive view, from the prefab or the default asset, used only for
		/// MeasureSize; layout groups skip inactive children, so it never takes a place in the
		/// layout.
		/// </summary>
		void CreateTypicalItemView() {
			GameObject itemObj;
			if (m_itemPrefab) {
				itemObj = MonoBehaviour.Instantiate (m_itemPrefab);
				RalbeVex.Utils.AY_GameObjectUtils.SetParentAndAlign (itemObj, content.gameObject);
				itemObj.name = m_itemPrefab.name + "_typical";
			} else {
				itemObj = CreateDefaultItemView (itemPanel.gameObject);
				itemObj.name = "DefaultItem_typical";
			}
			typicalItemView = itemObj.GetComponent<AY_GridItemViewBase> ();
			if (typicalItemView == null) {
				// A view object without an AY_GridItemViewBase gets the default view component, as
				// CreateItemView does for live views.
				typicalItemView = itemObj.AddComponent<AY_GridItemViewDflt> ();
			}
			itemObj.SetActive (false);
		}

		void InitView() {
			if(!viewInited) {
				// Creates the Viewport and Content children, plus a ScrollRect when
				// m_HasScrollRect is set; the Find calls below depend on those names.
				InitDefaultView (this.gameObject, m_HasScrollRect);

				viewport = transform.Find("Viewport") as RectTransform;
				content = transform.Find("Viewport/Content") as RectTransform;
				// First sibling, so scrollbars later in the hierarchy draw on top of the items.
				viewport.SetAsFirstSibling ();

				viewportMask = viewport.GetComponent<RectMask2D> ();

				//ItemPanel
				GameObject itemPanelObj = new GameObject("ItemPanel");
				itemPanel = itemPanelObj.AddComponent<RectTransform>();
				itemPanel.SetParent(content);
				SetContTransform(itemPanel);

				CreateTypicalItemView ();

				// Looked up by the names CreateDefaultScrollBar gives scrollbars.
				Transform vVerticalScrollbarTrans = transform.Find("Scrollbar Vertical");
				Transform vHorizontalScrollbarTrans = transform.Find("Scrollbar Horizontal");

				//ScrolRect
				scrollRect = this.gameObject.GetComponent<ScrollRect>();
				if(scrollRect != null) {
					scrollRect.normalizedPosition = normalizedPosition;
					scrollRect.viewport = viewport;
					scrollRect.content = content;
					// One wheel step scrolls about one row of items.
					scrollRect.scrollSensitivity = m_itemSize.y + m_spacing.y;
					if(vVerticalScrollbarTrans != null) {
						scrollRect.verticalScrollbar = vVerticalScrollbarTrans.GetComponent<Scrollbar>();
					}
					if(vHorizontalScrollbarTrans != null) {
						scrollRect.horizontalScrollbar = vHorizontalScrollbarTrans.GetComponent<Scrollbar>();
					}

					if(m_horizontalScroll == ScrollPolicy.Auto) {
						scrollRect.horizontalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;
					} else if(m_horizontalScroll == ScrollPolicy.Show) {
						scrollRect.horizontalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
					}

					if(m_verticalScroll == ScrollPolicy.Auto) {
						scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHideAndExpandViewport;
					} else if(m_verticalScroll == ScrollPolicy.Show) {
						scrollRect.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.Permanent;
					}
					scrollRect.enabled = scrollEnabled;
					scrollRect.onValueChanged.AddListener(OnScrollChanged);
				}

				// Until items arrive, content and in-view area both equal the viewport, so nothing
				// scrolls.
				viewportSize = GetElementSize(viewport);
				contentSize = new Vector2(viewportSize.x, viewportSize.y);
				itemPreferredSizeAll = new Vector2 (viewportSize.x, viewportSize.y);

				SetViewsSize();
				// Assigning through the properties runs ChangeLayout, which adds the matching
				// LayoutGroup to ItemPanel in a coroutine.
				layoutVertical = m_layoutVertical;
				layoutHorizontal = m_layoutHorizontal;

				// Set last: until now SetViewsSize, SetScrollRectEnabled and
				// OnRectTransformDimensionsChange return without doing anything.
				viewInited = true;
			}
		}

		void SetDefaultTransform(RectTransform transform) {
			transform.localScale = Vector3.one;
			transform.anchorMin = new Vector2(0.0f, 1.0f);
			transform.anchorMax = new Vector2(0.0f, 1.0f);
		}

		/// <summary>
		/// Pins the rect at its parent's top-left corner with zero offset, the origin that the
		/// ItemPanel offsets in UpdateItems are measured from.
		/// </summary>
		void SetContTransform(RectTransform transform) {
			transform.localScale = Vector3.one;
			transform.anchorMin = new Vector2(0.0f, 1.0f);
			transform.anchorMax = new Vector2(0.0f, 1.0f);
			transform.pivot = new Vector2(0.0f, 1.0f);
			transform.anchoredPosition = Vector2.zero;
		}

		/// <summary>
		/// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so corners 0 and 2
		/// give the width and 0 and 1 the height.
		/// </summary>
		Vector2 GetElementSize(RectTransform transform) {
			Vector3[] v = new Vector3[4];
			transform.GetLocalCorners(v);
			return new Vector2(Mathf.Abs(v[0].x - v[2].x), Mathf.Abs(v[0].y - v[1].y));
		}

		/// <summary>
		/// Sizes Content to the full scrollable area and ItemPanel to at least the viewport, grown
		/// to fit the in-view items. The horizontal list gives Content the viewport height and the
		/// vertical list the viewport width, so only the list's own axis can scroll.
		/// </summary>
		void SetViewsSize() {
			if (viewInited) {
				Vector2 panelSize = new Vector2 (viewportSize.x, viewportSize.y);
				if ( IsGridLayout ()) {
					if (itemPreferredSizeAll.x > panelSize.x) {
						panelSize.x = itemPreferredSizeAll.x;
					}
					if (itemPreferredSizeAll.y > panelSize.y) {
						panelSize.y = itemPreferredSizeAll.y;
					}
					if (GetGridStartAxis () == GridLayoutGroup.Axis.Vertical) {
						content.sizeDelta = new Vector2 (contentSize.x, contentSize.y);
						itemPanel.sizeDelta = panelSize;
					} else {
						content.sizeDelta = new Vector2 (contentSize.x, contentSize.y);
						itemPanel.sizeDelta = panelSize;
					}
				} else if (IsHorizontalLayout ()) {
					content.sizeDelta = new Vector2 (contentSize.x, viewportSize.y);
					if (itemPreferredSizeAll.x > panelSize.x) {
						panelSize.x = itemPreferredSizeAll.x;
					}
					itemPanel.sizeDelta = panelSize;
				} else {
					content.sizeDelta = new Vector2 (viewportSize.x, contentSize.y);
					if (itemPreferredSizeAll.y > panelSize.y) {
						panelSize.y = itemPreferredSizeAll.y;
					}
					itemPanel.sizeDelta = panelSize;
				}
			}
		}

		/// <summary>
		/// layoutVertical is the row count and layoutHorizontal the column count: (0,1) is a
		/// vertical list, (1,0) a horizontal list and any count above 1 a grid. Pairs matching
		/// none, such as (1,1), fall into the vertical branches elsewhere but not into ScrollTo's
		/// vertical case.
		/// </summary>
		bool IsVerticalLayout() {
			return (layoutVertical <= 0 && layoutHorizontal == 1);
		}

		bool IsHorizontalLayout() {
			return (layoutHorizontal <= 0 && layoutVertical == 1);
		}

		bool IsGridLayout() {
			return (layoutHorizontal > 1 || layoutVertical > 1);
		}

		/// <summary>
		/// Columns fill first with a fixed row count only when layoutVertical &gt; 1 and
		/// layoutHorizontal &lt;= 0, so (3,0) gives three rows growing sideways; every other grid
		/// fills rows with layoutHorizontal fixed columns, so (3,2) gives two columns.
		/// </summary>
		GridLayoutGroup.Axis GetGridStartAxis() {
			if (layoutVertical > 1 && layoutHorizontal <= 0) {
				return GridLayoutGroup.Axis.Vertical;
			}
			return GridLayoutGroup.Axis.Horizontal;
		}

		/// <summary>
		/// Waits until any LayoutGroup left on ItemPanel is gone, since DestroyObject removes it
		/// only at the end of the frame, then adds a horizontal group with the grid's settings and
		/// requests an update so the views get laid out by it.
		/// </summary>
		IEnumerator AddHorizontalLayoutGroup() {
			while (itemPanel.GetComponent<LayoutGroup>() != null) {
				yield return null;
			}
			HorizontalLayoutGroup hLayoutGroup = itemPanel.gameObject.AddComponent<HorizontalLayoutGroup> ();
			hLayoutGroup.spacing = m_spacing.x;
			hLayoutGroup.padding = m_padding;
			hLayoutGroup.childForceExpandWidth = false;
			hLayoutGroup.childForceExpandHeight = false;
			hLayoutGroup.childAlignment = m_itemAlignment;
			this.layoutGroup = hLayoutGroup;

			requestUpdateItems = true;
		}

		/// <summary>
		/// Vertical counterpart of AddHorizontalLayoutGroup, using the vertical spacing.
		/// </summary>
		IEnumerator AddVerticalLayoutGroup() {
			while (itemPanel.GetComponent<LayoutGroup>() != null) {
				yield return null;
			}
			VerticalLayoutGroup vLayoutGroup = itemPanel.gameObject.AddComponent<VerticalLayoutGroup> ();
			vLayoutGroup.spacing = m_spacing.y;
			vLayoutGroup.padding = m_padding;
			vLayoutGroup.childForceExpandWidth = false;
			vLayoutGroup.childForceExpandHeight = false;
			vLayoutGroup.childAlignment = m_itemAlignment;
			this.layoutGroup = vLayoutGroup;

			requestUpdateItems = true;
		}

		/// <summary>
		/// Grid counterpart: cells take m_itemSize and the row or column count comes from
		/// SetGridLayoutConstraint.
		/// </summary>
		IEnumerator AddGridLayoutGroup() {
			while (itemPanel.GetComponent<LayoutGroup>() != null) {
				yield return null;
			}
			GridLayoutGroup gLayoutGroup = itemPanel.gameObject.AddComponent<GridLayoutGroup> ();
			gLayoutGroup.spacing = m_spacing;
			gLayoutGroup.padding = m_padding;
			gLayoutGroup.cellSize = m_itemSize;
			gLayoutGroup.childAlignment = m_itemAlignment;
			SetGridLayoutConstraint (gLayoutGroup);
			this.layoutGroup = gLayoutGroup;

			requestUpdateItems = true;
		}

		/// <summary>
		/// Fixes the row count to layoutVertical when filling columns first and otherwise the
		/// column count to layoutHorizontal, matching what CalcContentSize and CalcInViewItems
		/// assume.
		/// </summary>
		void SetGridLayoutConstraint(GridLayoutGroup layoutGroup) {
			layoutGroup.startAxis = GetGridStartAxis ();
			if (layoutGroup.startAxis == GridLayoutGroup.Axis.Vertical) {
				layoutGroup.constraint = GridLayoutGroup.Constraint.FixedRowCount;
				layoutGroup.constraintCount = layoutVertical;
			} else {
				layoutGroup.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
				layoutGroup.constraintCount = layoutHorizontal;
			}
		}

		/// <summary>
		/// Applies scrollEnabled, then allows scrolling only along axes where the content is larger
		/// than the viewport; equal sizes count as not scrollable.
		/// </summary>
		void SetScrollRectEnabled() {
			if (viewInited && scrollRect != null) {
				scrollRect.enabled = scrollEnabled;
				if (contentSize.x <= viewportSize.x) {
					scrollRect.horizontal = false;
				} else {
					scrollRect.horizontal = true;
				}
				if (contentSize.y <= viewportSize.y) {
					scrollRect.vertical = false;
				} else {
					scrollRect.vertical = true;
				}
			}
		}

		/// <summary>
		/// Keeps the current LayoutGroup when its type already fits and otherwise destroys it and
		/// adds the right one through a coroutine; an existing grid group only gets its constraint
		/// updated, so count changes within a grid apply at once.
		/// </summary>
		void ChangeLayout() { 
			if (IsHorizontalLayout ()) {
				if (this.layoutGroup != null) {
					if (!(this.layoutGroup is HorizontalLayoutGroup)) {
						MonoBehaviour.DestroyObject (this.layoutGroup, 0.0f);
						this.layoutGroup = null;
					}
				}
				if (this.layoutGroup == null) {
					StartCoroutine (AddHorizontalLayoutGroup ());
				}
			} else if (IsGridLayout ()) {
				if (this.layoutGroup != null) {
					if (!(this.layoutGroup is GridLayoutGroup)) {
						MonoBehaviour.DestroyObject (this.layoutGroup, 0.0f);
						this.layoutGroup = null;
					}
				}
				if (this.layoutGroup == null) {
					StartCoroutine (AddGridLayoutGroup ());
				} else {
					SetGridLayoutConstraint (this.layoutGroup as GridLayoutGroup);
				}
			} else {
				if (this.layoutGroup != null) {
					if (!(this.layoutGroup is VerticalLayoutGroup)) {
						MonoBehaviour.DestroyObject (this.layoutGroup, 0.0f);
						this.layoutGroup = null;
					}
				}
				if (this.layoutGroup == null) {
					StartCoroutine (AddVerticalLayoutGroup ());
				}
			}
		}

		/// <summary>
		/// Unity calls this when the RectTransform's size changes; a new viewport size changes the
		/// content size, the scrollable axes and which items are in view.
		/// </summary>
		void OnRectTransformDimensionsChange() {
			if (this.viewInited) {
				viewportSize = GetElementSize(viewport);
				CalcContentSize();
				SetScrollRectEnabled();
				requestUpdateItems = true;
			}
		}

		/// <summary>
		/// Full content size including padding. Example, horizontal list: 5 items 160 wide with
		/// spacing 10 and no padding give 5 * 170 - 10 = 840.
		/// </summary>
		void CalcContentSize() {
			if (IsHorizontalLayout()) {
				contentSize.x = (m_itemSize.x + m_spacing.x) * _dataCollection.Count - m_spacing.x
					+ m_padding.left + m_padding.right;
				contentSize.y = viewportSize.y;

			} else if (IsGridLayout()) {
				// Columns first: height covers the fixed rows but is never below the viewport, and
				// width holds ceil(count / rows) columns, so 10 items in 3 rows need 4 columns.
				if (GetGridStartAxis () == GridLayoutGroup.Axis.Vertical) {
					contentSize.y = (m_itemSize.y + m_spacing.y) * layoutVertical - m_spacing.y
					+ m_padding.top + m_padding.bottom;
                    contentSize.y = Mathf.Max(contentSize.y, viewportSize.y);
					int hCount = Mathf.CeilToInt ((float)_dataCollection.Count / layoutVertical);
					contentSize.x = (m_itemSize.x + m_spacing.x) * hCount - m_spacing.x
						+ m_padding.left + m_padding.right;
				} else {
					contentSize.x = (m_itemSize.x + m_spacing.x) * layoutHorizontal - m_spacing.x
						+ m_padding.left + m_padding.right;
					contentSize.x = Mathf.Max(contentSize.x, viewportSize.x);
					int vCount = Mathf.CeilToInt ((float)_dataCollection.Count / layoutHorizontal);
					contentSize.y = (m_itemSize.y + m_spacing.y) * vCount - m_spacing.y
						+ m_padding.top + m_padding.bottom;
				}
			} else {
				// Vertical list: the gaps between items plus padding plus either each measured
				// height or count times the item height.
				contentSize.x = viewportSize.x;
				contentSize.y = m_spacing.y * (_dataCollection.Count - 1) + m_padding.top + m_padding.bottom;
				if (m_UseMeasuredItemSize) {
					foreach(Vector2 itemSize in itemsMeasuredSize) {
						contentSize.y += itemSize.y;
					}
				} else {
					contentSize.y += _dataCollection.Count * m_itemSize.y;
				}
			}
			
		}

		/// <summary>
		/// Keeps selected indices and measured sizes aligned with the collection, then recomputes
		/// sizes and requests an update. After a removal, selected indices above it drop by one and
		/// a removed selected item leaves the selection: [2,5,7] with 5 removed gives [2,6]. An
		/// insert raises indices at or after it: [2,5] with an insert at 3 gives [2,6].
		/// onSelectChanged fires only when the change is at or before the last selected index.
		/// </summary>
		void OnCollectionChanged(ListChangedKind kind, ListChangedValue value) {
			if (kind == ListChangedKind.Remove) {
				if (_selectedIndices.Length > 0) {
					List<int> indices = new List<int> (_selectedIndices);
					// Only the last element needs checking because _selectedIndices is ascending.
					if (value.index <= indices [indices.Count - 1]) {
						int beginIndex = 0;
						for (int i = 0; i < indices.Count; i++) {
							if (indices [i] >= value.index) {
								if (indices [i] == value.index) {
									indices.RemoveAt (i);
								}
								beginIndex = i;
								break;
							}
						}
						if (indices.Count > 0) {
							for (int i = beginIndex; i < indices.Count; i++) {
								indices [i] = indices [i] - 1;
							}
						}
						_selectedIndices = indices.ToArray ();
						onSelectChanged.Invoke (selectedIndex);
					}
				}
				if(m_UseMeasuredItemSize) {
					itemsMeasuredSize.RemoveAt(value.index);
				}
			} else if (kind == ListChangedKind.Add || kind == ListChangedKind.Insert) {
				if (_selectedIndices.Length > 0) {
					List<int> indices = new List<int> (_selectedIndices);
					if (value.index <= indices [indices.Count - 1]) {
						int beginIndex = 0;
						for (int i = 0; i < indices.Count; i++) {
							if (indices [i] >= value.index) {
								beginIndex = i;
								break;
							}
						}
						for (int i = beginIndex; i < indices.Count; i++) {
							indices [i] = indices [i] + 1;
						}
						_selectedIndices = indices.ToArray ();
						onSelectChanged.Invoke (selectedIndex);
					}
				}
				if(m_UseMeasuredItemSize) {
					// Measured with the hidden typical view, so the size is known before any view
					// exists for the item.
					itemsMeasuredSize.Insert(value.index, typicalItemView.MeasureSize(value.data as GridItem));
				}
			}
			// Runs for every kind, Clear included.
			CalcContentSize();
			SetScrollRectEnabled();
			requestUpdateItems = true;
		}

		/// <summary>
		/// Turns a normalized position into a pixel offset from the content's top-left, clamped to
		/// the overflow range; ScrollRect's y is 1 at the top, hence 1 - y. Example: content 1000
		/// high, viewport 400, y 0.25 gives 0.75 * 600 = 450; content no larger than the viewport
		/// gives 0.
		/// </summary>
		Vector2 CalcScrollPosition(Vector2 normalizedPos) {
			Vector2 currScrollPos = Vector2.zero;
			currScrollPos.x = normalizedPos.x * (contentSize.x - viewportSize.x);
			currScrollPos.y = (1 - normalizedPos.y) * (contentSize.y - viewportSize.y);
			currScrollPos.x = Mathf.Max(0, Mathf.Min(contentSize.x - viewportSize.x, currScrollPos.x));
			currScrollPos.y = Mathf.Max(0, Mathf.Min(contentSize.y - viewportSize.y, currScrollPos.y));
			
			return currScrollPos;
		}

		/// <summary>
		/// ScrollRect callback; a new position only requests an update, and reports are ignored
		/// while a ScrollTo target waits to be applied so they cannot overwrite it.
		/// </summary>
		void OnScrollChanged(Vector2 normalizedPos) {
			if (requestPosScrollRect) {
				return;
			}
			
			if (!normalizedPosition.Equals(normalizedPos)) {
				normalizedPosition = normalizedPos;
				requestUpdateItems = true;
			}
		}

		GameObject CreateDefaultItemView(GameObject parent) {
			GameObject original = AY_UIAssets.GetGridViewItem();
			GameObject itemObj = MonoBehaviour.Instantiate(original);
			RalbeVex.Utils.AY_GameObjectUtils.SetParentAndAlign(itemObj, parent);

			return itemObj;
		}

		/// <summary>
		/// True when the kept views match the new in-view indices in the same order; UpdateItems
		/// skips its rebuild then.
		/// </summary>
		bool EqualsItems(List<int> indices, List<GridItem> items) {
			if ((indices == null && items != null) || (indices != null && items == null)) {
				return false;
			}
			if (indices.Count != items.Count) {
				return false;
			}
			for (int index = 0; index < indices.Count; index++) {
				if (indices [index] != items [index].itemIndex) {
					return false;
				}
			}
			return true;
		}

		void CaptureOldInViewItem() {
			_oldInViewItems.Clear ();
			// the items on show, in their order: an index may be stale once the collection changed
			_oldInViewItems.AddRange (inViewItemObjectDict.Keys);
			_oldInViewItems.Sort ((a, b) => a.itemIndex.CompareTo (b.itemIndex));
		}

		/// <summary>
		/// Recomputes _inViewItemIndices from normalizedPosition and sets itemPreferredSizeAll to
		/// the size of just those items, after capturing the old set for comparison.
		/// </summary>
		void CalcInViewItems() {
			CaptureOldInViewItem ();


			_inViewItemIndices.Clear();

			Vector2 currScrollPos = CalcScrollPosition(normalizedPosition);

			// Walks items left to right, keeping those whose right edge passes the scroll offset
			// and whose left edge is not beyond the viewport's right edge, and stops at the first
			// item past it.
			if (IsHorizontalLayout()) {
				float posX = m_padding.left;
				for (int i = 0; i < _dataCollection.Count; i++) {
					float right = posX + m_itemSize.x;
					if (right > currScrollPos.x) {
						if (posX <= currScrollPos.x + viewportSize.x) {
							_inViewItemIndices.Add(i);
						} else {
							break;
						}
					}
					posX = posX + m_itemSize.x + m_spacing.x;
				}
				itemPreferredSizeAll.y = m_itemSize.y;
				itemPreferredSizeAll.x = m_padding.left + m_padding.right + _inViewItemIndices.Count * (m_itemSize.x + m_spacing.x) - m_spacing.x;
			} else if (IsGridLayout ()) {
				int loopBeginIndex;
				int rows;
				int columns;
				int loopMaxCount;
				// Grids take a block of whole lines: as many as fit the viewport plus one for a
				// partly shown line, starting at the first line the offset reaches. Example:
				// viewport 500 wide, items 160 with spacing 10 give ceil(510 / 170) + 1 = 4
				// columns; with 3 rows that is 12 items, and scroll x 350 starts at column 2, item
				// 6.
				if (GetGridStartAxis () == GridLayoutGroup.Axis.Vertical) {
					rows = layoutVertical;
					columns = Mathf.CeilToInt ((viewportSize.x + m_spacing.x) / (m_itemSize.x + m_spacing.x)) + 1;
					loopMaxCount = columns * rows;
					loopBeginIndex = Mathf.FloorToInt (currScrollPos.x / (m_itemSize.x + m_spacing.x)) * rows;
				} else {
					columns = layoutHorizontal;
					rows = Mathf.CeilToInt ((viewportSize.y + m_spacing.y) / (m_itemSize.y + m_spacing.y)) + 1;
					loopMaxCount = columns * rows;
					loopBeginIndex = Mathf.FloorToInt (currScrollPos.y / (m_itemSize.y + m_spacing.y)) * columns;
				}
				itemPreferredSizeAll.x = m_padding.left + m_padding.right + columns * (m_itemSize.x + m_spacing.x) - m_spacing.x;
				itemPreferredSizeAll.y = m_padding.top + m_padding.bottom + rows * (m_itemSize.y + m_spacing.y) - m_spacing.y;
				// The block is clipped to the items that exist; a start past the end leaves the
				// list empty.
				loopBeginIndex = Mathf.Max(0, loopBeginIndex);
				if (loopMaxCount + loopBeginIndex > _dataCollection.Count) {
					loopMaxCount = _dataCollection.Count - loopBeginIndex;
				}
				for (int i = loopBeginIndex; i < loopMaxCount + loopBeginIndex; i++) {
					_inViewItemIndices.Add(i);
				}
			} else {
				// Same walk as the horizontal case along y, using each measured height when
				// enabled.
				float posY = m_padding.top;
				for (int i = 0; i < _dataCollection.Count; i++) {
					float bottom = (m_UseMeasuredItemSize) ? posY + itemsMeasuredSize[i].y : posY + m_itemSize.y;
					if (bottom > currScrollPos.y) {
						if (posY <= currScrollPos.y + viewportSize.y) {
							_inViewItemIndices.Add(i);
						} else {
							break;
						}
					}
					if(m_UseMeasuredItemSize) {
						posY = posY + itemsMeasuredSize[i].y + m_spacing.y;
					} else {
						posY = posY + m_itemSize.y + m_spacing.y;
					}
				}
				itemPreferredSizeAll.x = m_itemSize.x;
				itemPreferredSizeAll.y = m_padding.top + m_padding.bottom + (_inViewItemIndices.Count - 1) * m_spacing.y;
				if(m_UseMeasuredItemSize) {
					foreach(int index in _inViewItemIndices) {
						itemPreferredSizeAll.y += itemsMeasuredSize[index].y;
					}
				} else {
					itemPreferredSizeAll.y += _inViewItemIndices.Count * m_itemSize.y;
				}
			}
		}

		/// <summary>
		/// Live view for item, or null when the item is not in view.
		/// </summary>
		public AY_GridItemViewBase ItemToView(GridItem item) {
			if (inViewItemObjectDict.ContainsKey(item)) {
				return inViewItemObjectDict[item].GetComponent<AY_GridItemViewBase>();
			}
			return null;
		}

		/// <summary>
		/// Builds and registers a view for the item at itemIndex under ItemPanel, hooks it to the
		/// grid's pointer handlers and gives it its data; an index outside the collection returns
		/// null.
		/// </summary>
		AY_GridItemViewBase CreateItemView(int itemIndex) {
			AY_GridItemViewBase itemView = null;
			if (itemIndex >= 0 && itemIndex <= _dataCollection.Count - 1) {
				GameObject itemObj = null;
				if (m_itemPrefab) {
					itemObj = MonoBehaviour.Instantiate(m_itemPrefab);
					RalbeVex.Utils.AY_GameObjectUtils.SetParentAndAlign(itemObj, this.itemPanel.gameObject);
					itemObj.name = m_itemPrefab.name + "_" + _dataCollection[itemIndex].caption;
				} else {
					itemObj = CreateDefaultItemView(itemPanel.gameObject);
					itemObj.name = "DefaultItem_" + _dataCollection[itemIndex].caption;
				}
				// Views without any ILayoutElement get a LayoutElement so the layout group sizes
				// them to at least m_itemSize; UI components such as Image and Text already
				// implement ILayoutElement, so a root carrying one gets none.
				ILayoutElement layoutElement = itemObj.GetComponent<ILayoutElement>();
				if (layoutElement == null) {
					layoutElement = itemObj.AddComponent<LayoutElement>();
					(layoutElement as LayoutElement).minWidth = m_itemSize.x;
					(layoutElement as LayoutElement).minHeight = m_itemSize.y;
				}
				
				GridItem item = _dataCollection[itemIndex];
				itemView = itemObj.GetComponent<AY_GridItemViewBase> ();
				if (itemView == null) {
					itemView = itemObj.AddComponent<AY_GridItemViewDflt> ();
				}
				inViewItemObjectDict[item] = itemView;
				itemView.onPointerClick.AddListener (ItemPointerClickHandler);
				itemView.onPointerDown.AddListener (ItemPointerDownHandler);
				itemView.onPointerEnter.AddListener (ItemPointerEnterHandler);
				itemView.onPointerExit.AddListener (ItemPointerExitHandler);

				// onItemCommit fires before the view receives its data; SendMessage is sent
				// without DontRequireReceiver, so the view needs a method of that name, which
				// AY_GridItemViewBase provides.
				onItemCommit.Invoke(item);
				itemObj.SendMessage(itemCommitDataMethodName, item);
			}
			
			
			return itemView;
		}

		/// <summary>
		/// Tells each live view whether its item is selected; views without OnItemSelect or
		/// OnItemDeselect are left alone.
		/// </summary>
		void UpdateSelection() {
			List<int> indices = new List<int> (_selectedIndices);
			foreach (KeyValuePair<GridItem, AY_GridItemViewBase> kp in inViewItemObjectDict) {
				if (indices.IndexOf(kp.Key.itemIndex) != -1) {
					kp.Value.SendMessage(itemSelectMethodName, SendMessageOptions.DontRequireReceiver);
				} else {
					kp.Value.SendMessage (itemDeselectMethodName, SendMessageOptions.DontRequireReceiver);
				}
			}
		}

		/// <summary>
		/// Brings views in line with the scroll position: computes the in-view set and resizes the
		/// panels, and when the set changed destroys views that left, creates missing ones, orders
		/// them and moves ItemPanel.
		/// </summary>
		void UpdateItems() {
			CalcInViewItems();
			SetViewsSize();
			if (!EqualsItems(_inViewItemIndices, _oldInViewItems)) { 
				//移除不在可视范围之内的view
				//创建可视范围之内的view
				List<int> needCreate = new List<int>();
				List<GridItem> needDestroy = new List<GridItem>();
				foreach (KeyValuePair<GridItem, AY_GridItemViewBase> kp in inViewItemObjectDict) {
					if (_inViewItemIndices.IndexOf(kp.Key.itemIndex) < 0) {
						needDestroy.Add(kp.Key);
					}
				}
				AY_GridItemViewBase vItem;
				foreach (GridItem item in needDestroy) {
					vItem = inViewItemObjectDict[item].GetComponent<AY_GridItemViewBase>();
					vItem.onPointerClick.RemoveListener (ItemPointerClickHandler);
					vItem.onPointerDown.RemoveListener (ItemPointerDownHandler);
					vItem.onPointerEnter.RemoveListener (ItemPointerEnterHandler);
					vItem.onPointerExit.RemoveListener (ItemPointerExitHandler);
					// Deactivated first because DestroyObject only removes the object at the end
					// of the frame, so the view disappears and stops taking input at once;
					// onItemRemoveFromView fires while it still exists.
					vItem.gameObject.SetActive (false);
					onItemRemoveFromView.Invoke(item);	
					MonoBehaviour.DestroyObject(inViewItemObjectDict[item].gameObject, 0.0f);
					inViewItemObjectDict.Remove(item);
				}

				int icount = _inViewItemIndices.Count;
				int i;
				for (i = 0; i < icount; i++) {
					if (ItemToView (_dataCollection [_inViewItemIndices [i]]) == null) {
						needCreate.Add (_inViewItemIndices [i]);
					}
				}
				
				icount = needCreate.Count;
				for (i = 0; i < icount; i++) {
					vItem = CreateItemView(needCreate[i]).GetComponent<AY_GridItemViewBase>();
					// Queued views start animating later in the same Update, through
					// UpdateItemsAnim.
					if (m_AnimParam.autoItemEnterAnim) {
						AddToEnterAnimQueue (vItem);
					}
				}

				//View排序
				icount = _inViewItemIndices.Count;
				// Sibling order decides placement in the LayoutGroup, so views are ordered by item
				// index.
				for (i = 0; i < icount; i++) {
					AY_GridItemViewBase itemView = ItemToView (_dataCollection [_inViewItemIndices [i]]);
					itemView.transform.SetSiblingIndex(i);
				}
				
				float offset;
				// ItemPanel starts at the first in-view item's real position so its children line
				// up with the full content. Example, vertical list: first index 5 with height 42
				// and spacing 10 gives an offset of 260, and the panel moves down by that.
				int firstItemIndex = _inViewItemIndices[0];
				if (IsHorizontalLayout ()) {
					offset = firstItemIndex == 0 ? 0.0f : firstItemIndex * (m_itemSize.x + m_spacing.x);
					itemPanel.anchoredPosition = new Vector2 (offset, 0.0f);
				} else if (IsGridLayout ()) {
					if (GetGridStartAxis () == GridLayoutGroup.Axis.Vertical) {
						// Integer division gives the first item's column; the block always starts
						// on a whole column, so the division is exact.
						offset = firstItemIndex == 0 ? 0.0f : firstItemIndex / layoutVertical * (m_itemSize.x + m_spacing.x);
						itemPanel.anchoredPosition = new Vector2 (offset, 0.0f);
					} else {
						offset = firstItemIndex == 0 ? 0.0f : firstItemIndex / layoutHorizontal * (m_itemSize.y + m_spacing.y);
						itemPanel.anchoredPosition = new Vector2 (0.0f, -offset);
					}
				} else {
					offset = 0.0f;
					if(firstItemIndex > 0) {
						if(m_UseMeasuredItemSize) {
							for(i = 0; i < firstItemIndex; i++) {
								offset += itemsMeasuredSize[i].y + m_spacing.y;
							}
						} else {
							offset = firstItemIndex * (m_itemSize.y + m_spacing.y);
						}
					}
					itemPanel.anchoredPosition = new Vector2(0, -offset);
				}

				UpdateSelection();
			}
		}

		/// <summary>
		/// Pressing toggles the item in multiple-selection mode and otherwise selects it in place
		/// of any earlier one.
		/// </summary>
		void ItemPointerDownHandler(PointerEventData evtData, GridItem item) {
			if (allowSelectOnPointerDown) {
				if (allowMultipleSelection) {
					if (ItemInSelection (item)) {
						DeselectItem (item);
					} else {
						SelectItem (item);
					}
				} else {
					SelectItem (item);
				}
			}
		}

		void ItemPointerClickHandler(PointerEventData evtData, GridItem item) {
			onItemPointerClick.Invoke (item);
		}

		void ItemPointerEnterHandler(PointerEventData evtData, GridItem item) {
			onItemPointerEnter.Invoke (item);
		}

		void ItemPointerExitHandler(PointerEventData evtData, GridItem item) {
			onItemPointerExit.Invoke (item);
		}

		/// <summary>
		/// Requests made during the frame are handled once here, before the animation queues are
		/// processed.
		/// </summary>
		void Update() {
			if(requestUpdateItems) {
				UpdateNow();
			}

			UpdateItemsAnim ();
			activeTime += Time.deltaTime;
        }

        /// <summary>
        /// Public so callers can rebuild at once instead of waiting for Update. A ScrollTo position
        /// is applied only after the items and scroll axes are updated, and then the flag is
        /// cleared.
        /// </summary>
        public void UpdateNow() {
			requestUpdateItems = false;
			UpdateItems();
			if (requestPosScrollRect) {
				SetScrollRectEnabled();
				if (scrollRect != null) {
					scrollRect.normalizedPosition = normalizedPosition;
				}
				requestPosScrollRect = false;
			}
		}

		public List<int> inViewItemIndices {
			get {
				return _inViewItemIndices;
			}
		}

		public int layoutVertical {
			get {
				return _layoutVertical;
			}
			// Every assignment, even of the same value, calls ChangeLayout.
			set {
				this._layoutVertical = value;
				ChangeLayout();
			}
		}

		public int layoutHorizontal {
			get {
				return _layoutHorizontal;
			}
			set {
				this._layoutHorizontal = value;
				ChangeLayout();
			}
		}

		/// <summary>
		/// Lowest selected index, since the array is ascending, or -1 with no selection.
		/// </summary>
		public int selectedIndex {
			get {
				return _selectedIndices.Length > 0 ? _selectedIndices[0] : -1;
			}
		}

		/// <summary>
		/// Requires a selection: with none, selectedIndex is -1 and the List indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public GridItem selectedItem {
			get {
				return _dataCollection[selectedIndex];
			}
		}

		public int[] selectedIndices {
			get {
				return _selectedIndices;
			}
		}

		public GridItem[] selectedItems {
			get {
				GridItem[] items = new GridItem[_selectedIndices.Length];
				for (int i = 0; i < items.Length; i++) {
					items[i] = GetItem(_selectedIndices[i]);
				}
				return items;
			}
		}

		public bool allowMultipleSelection {
			get {
				return _allowMultipleSelection;
			}
			// Turning it off keeps only the lowest selected index, deselecting the others one by
			// one, each raising onSelectChanged.
			set {
				_allowMultipleSelection = value;
				if (!value && _selectedIndices.Length > 0) {
					List<GridItem> willDeselectList = new List<GridItem>();
					if (_selectedIndices.Length > 1) {
						for (int i = 1; i < _selectedIndices.Length; i++) {
							willDeselectList.Add(_dataCollection[_selectedIndices[i]]);
						}
						for (int i = 0; i < willDeselectList.Count; i++) {
							DeselectItem(willDeselectList[i]);
						}
					}
					_selectedIndices = new int[] { _selectedIndices[0] };
				}
			}
		}

		/// <summary>
		/// Ignores indices outside the collection and items already selected. In multiple mode the
		/// index is added and the array re-sorted to stay ascending; otherwise it replaces the
		/// selection. Views are then updated and onSelectChanged receives the lowest selected
		/// index.
		/// </summary>
		public void SelectItem(int itemIndex) {
			if (itemIndex >= 0 && itemIndex < _dataCollection.Count) {
				if (ItemInSelection(_dataCollection[itemIndex])) {
					return;
				}
				List<int> indices = new List<int>(_selectedIndices);
				if (allowMultipleSelection) {
					indices = new List<int>(_selectedIndices);
					indices.Add(itemIndex);
					indices.Sort();
					_selectedIndices = indices.ToArray();
				} else {
					_selectedIndices = new int[] { itemIndex };
				}
				UpdateSelection();
				onSelectChanged.Invoke(selectedIndex);
			}
		}

		public void SelectItem(GridItem item) {
			SelectItem(ItemIndexOf(item));
		}

		/// <summary>
		/// Ignores indices out of range or not selected; otherwise removes the index, updates views
		/// and raises onSelectChanged with the new lowest index, or -1 when none remain.
		/// </summary>
		public void DeselectItem(int itemIndex) {
			if (itemIndex >= 0 && itemIndex < _dataCollection.Count) {
				if (!ItemInSelection(_dataCollection[itemIndex])) {
					return;
				}
				List<int> indices = new List<int>(_selectedIndices);
				indices.Remove(itemIndex);
				_selectedIndices = indices.ToArray();
				UpdateSelection();
				onSelectChanged.Invoke(selectedIndex);
			}
		}

		public void DeselectItem(GridItem item) {
			DeselectItem(ItemIndexOf(item));
		}

		/// <summary>
		/// An item not in the collection has index -1, which is never selected, so it reports
		/// false.
		/// </summary>
		public bool ItemInSelection(GridItem item) {
			List<int> indices = new List<int>(_selectedIndices);
			return !(indices.IndexOf(ItemIndexOf(item)) == -1);
		}

		/// <summary>
		/// Works out the normalized position that brings the item to the top-left and stores it;
		/// the ScrollRect moves in the next UpdateNow. The index is clamped into range, and an
		/// empty collection gives 0.
		/// </summary>
		public void ScrollTo(int itemIndex) {
			itemIndex = Mathf.Max(0, Mathf.Min(itemCount - 1, itemIndex));
			Vector2 normalizedPos = Vector2.one;
			Vector2 contentPos = Vector2.zero;

			if (IsVerticalLayout ()) {
				if (m_UseMeasuredItemSize) {
					for (int i = 0; i < itemIndex; i++) {
						contentPos.y += itemsMeasuredSize [i].y + m_spacing.y;
					}
				} else {
					contentPos.y = itemIndex * (m_itemSize.y + m_spacing.y);
				}
				// Example: item 5 with height 42 and spacing 10 sits at 260; with content 1000 and
				// viewport 400 that gives 1 - 260 / 600 ≈ 0.567, then clamped to 0..1.
				normalizedPos.y = 1.0f - contentPos.y / (contentSize.y - viewportSize.y);
				normalizedPos.y = Mathf.Max (-0.0f, Mathf.Min (1f, normalizedPos.y));
			} else if (IsHorizontalLayout ()) {
				normalizedPos.x = itemIndex * (m_itemSize.x + m_spacing.x) / (contentSize.x - viewportSize.x);
				normalizedPos.x = Mathf.Max (-0.0f, Mathf.Min (1f, normalizedPos.x));
			} else if (IsGridLayout ()) {
				// Element 0 is the horizontal slot and element 1 the vertical slot, as
				// ItemLayoutIndexOf returns them.
				int[] layoutIndex = ItemLayoutIndexOf(itemIndex);
				normalizedPos.x = layoutIndex [0] * (m_itemSize.x + m_spacing.x) / (contentSize.x - viewportSize.x);
				normalizedPos.y = 1.0f - layoutIndex [1] * (m_itemSize.y + m_spacing.y) / (contentSize.y - viewportSize.y);
				normalizedPos.x = Mathf.Max (-0.0f, Mathf.Min (1f, normalizedPos.x));
				normalizedPos.y = Mathf.Max (-0.0f, Mathf.Min (1f, normalizedPos.y));
			}
			normalizedPosition = normalizedPos;
			requestPosScrollRect = true;
			requestUpdateItems = true;
		}

		public void ScrollTo(GridItem item) {
			ScrollTo(ItemIndexOf(item));
		}

		/// <summary>
		/// owner lets the item look up its own index, selection and view.
		/// </summary>
		GridItem GenerateGridItem(string caption, Sprite icon = null, string desc = null, bool interactable = true, System.Object args = null) {
			return new GridItem() {
				owner = this,
				caption = caption,
				icon = icon,
				desc = desc,
				interactable = interactable,
				args = args
			};
		}

		public GridItem GetItem(int itemIndex) {
			return _dataCollection[itemIndex];
		}

		/// <summary>
		/// Appends a new item; the collection event then adjusts the selection and requests a view
		/// update.
		/// </summary>
		public GridItem AddItem(string caption, Sprite icon = null, string desc = null, bool interactable = true, System.Object args = null) {
			CaptureOldInViewItem();
			GridItem item = GenerateGridItem(caption, icon, desc, interactable, args);
			_dataCollection.Add(item);
			return item;
		}

		/// <summary>
		/// Inserts at index; selected indices at or after it move up by one through
		/// OnCollectionChanged.
		/// </summary>
		public GridItem AddItem(int index, string caption, Sprite icon = null, string desc = null, bool interactable = true, System.Object args = null) {
			CaptureOldInViewItem();
			GridItem item = GenerateGridItem(caption, icon, desc, interactable, args);
			_dataCollection.Insert(index, item);
			return item;
		}

		/// <summary>
		/// The item must be in the collection, since ListCollection.Remove hands IndexOf's -1 to
		/// RemoveAt, which throws.
		/// </summary>
		public void RemoveItem(GridItem item) {
			CaptureOldInViewItem();
			_dataCollection.Remove(item);
		}

		public void RemoveItem(int index) {
			CaptureOldInViewItem();
			_dataCollection.RemoveAt(index);
		}

		public int ItemIndexOf(GridItem item) {
			return _dataCollection.IndexOf(item);
		}

		public int itemCount {
			get {
				return _dataCollection.Count;
			}
		}

		/// <summary>
		/// Slot of an item as {horizontal, vertical}, the value held in row first, or {-1,-1}
		/// outside the collection. Example: a grid with 3 fixed columns puts item 7 in column 1 of
		/// row 2 and returns {1, 2}.
		/// </summary>
		public int[] ItemLayoutIndexOf(int itemIndex) {
			if (itemIndex < 0 || itemIndex > itemCount - 1) {
				return new int[]{ -1, -1 };
			}
			int col, row;
			if (IsHorizontalLayout ()) {
				col = 0;
				row = itemIndex;
			} else if (IsGridLayout ()) {
				if (GetGridStartAxis () == GridLayoutGroup.Axis.Vertical) {
					col = itemIndex % layoutVertical;
					row = Mathf.FloorToInt ((float)itemIndex / layoutVertical);
				} else {
					col = Mathf.FloorToInt ((float)itemIndex / layoutHorizontal);
					row = itemIndex % layoutHorizontal;
				}
			} else {
				col = itemIndex;
				row = 0;
			}
			return new int[]{row, col};
		}

		public int[] ItemLayoutIndexOf(GridItem item) {
			return ItemLayoutIndexOf(ItemIndexOf(item));
		}

		// AnimParam -----

		public class AnimParam {
			public bool autoItemEnterAnim = true;
		}

		/// <summary>
		/// When true, views created by UpdateItems are queued for the enter animation.
		/// </summary>
		public bool autoItemEnterAnim {
			get {
				return m_AnimParam.autoItemEnterAnim;
			}
			set {
				m_AnimParam.autoItemEnterAnim = value;
			}
		}

		// /AnimParam ----

		public bool interactable {
			get {
				return _interactable;
			}
			// Toggles the grid's CanvasGroup, so all items stop or resume taking input together.
			set {
				if (_interactable != value) {
					_interactable = value;
					canvasGroup.interactable = value;
					canvasGroup.blocksRaycasts = value;
				}
			}
		}

		public float alpha {
			get {
				return _alpha;
			}
			set {
				if (_alpha != value) {
					_alpha = value;
					canvasGroup.alpha = value;
				}
			}
		}

		/// <summary>
		/// Finds the CanvasGroup on this object, adding one on first use if none exists.
		/// </summary>
		protected virtual CanvasGroup canvasGroup {
			get {
				if (_canvasGroup == null) {
					_canvasGroup = GetComponent<CanvasGroup> ();
				}
				if (_canvasGroup == null) {
					_canvasGroup = gameObject.AddComponent<CanvasGroup> ();
				}
				return _canvasGroup;
			}
		}

		public static void InitBackground(GameObject obj) {
			DefaultControls.Resources resources = new DefaultControls.Resources ();
			Image image = obj.AddComponent<Image>();
			image.sprite = resources.background;
			image.type = Image.Type.Sliced;
		}
	
		static void AddViewportMask(GameObject viewportObj) {
			viewportObj.AddComponent<RectMask2D>();
		}

		/// <summary>
		/// Builds a Viewport that fills the parent and clips through RectMask2D, with a Content
		/// child pinned at its top-left, and optionally a ScrollRect wired to both.
		/// </summary>
		public static void InitDefaultView(GameObject parent, bool addScrollRect = true) {
			GameObject viewportObj = RalbeVex.Utils.AY_GameObjectUtils.CreateUIObject("Viewport", parent);
			GameObject contentObj = RalbeVex.Utils.AY_GameObjectUtils.CreateUIObject("Content", viewportObj);
			
			RectTransform viewportTransform = viewportObj.GetComponent<RectTransform>();
			viewportTransform.anchorMin = Vector2.zero;
			viewportTransform.anchorMax = Vector2.one;
			viewportTransform.sizeDelta = Vector2.zero;
			viewportTransform.pivot = Vector2.up;
			
			RectTransform contentTransform = contentObj.GetComponent<RectTransform>();
			contentTransform.anchorMin = Vector2.up;
			contentTransform.anchorMax = Vector2.up;
			contentTransform.sizeDelta = viewportTransform.sizeDelta;
			contentTransform.pivot = Vector2.up;
			
			AddViewportMask(viewportObj);
			if (addScrollRect) {
				ScrollRect scrollRect = parent.AddComponent<ScrollRect>();
				scrollRect.content = contentTransform;
				scrollRect.viewport = viewportTransform;
				scrollRect.horizontalScrollbarSpacing = -0.0f;
				scrollRect.verticalScrollbarSpacing = -0.0f;
			}
		}

		/// <summary>
		/// Builds a UGUI scrollbar with rounded sprites, either along the bottom edge 16 units tall
		/// or along the right edge 16 wide running bottom to top, named as InitView expects.
		/// </summary>
		public static GameObject CreateDefaultScrollBar(GameObject parent, bool vertical = false) {
			DefaultControls.Resources resources = new DefaultControls.Resources();
			resources.standard = AY_UIAssets.GetRoundRect (8, AY_UIAssets.SpriteEffect.None);
			resources.background = AY_UIAssets.GetRoundRect (8, AY_UIAssets.SpriteEffect.None);
			GameObject scrollBarObj;
			RectTransform scrollBarTransform;
			if(!vertical) {
				scrollBarObj = DefaultControls.CreateScrollbar(resources);
				scrollBarObj.name = "Scrollbar Horizontal";
				RalbeVex.Utils.AY_GameObjectUtils.SetParentAndAlign(scrollBarObj, parent);
				scrollBarTransform = scrollBarObj.GetComponent<RectTransform>();
				scrollBarTransform.anchorMin = Vector2.zero;
				scrollBarTransform.anchorMax = Vector2.right;
				scrollBarTransform.pivot = Vector2.zero;
				scrollBarTransform.sizeDelta = new Vector2(0.0f, 16.0f);
				scrollBarTransform.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.15f);
				
				scrollBarTransform.Find("Sliding Area").GetComponent<RectTransform>().sizeDelta = new Vector2(-16.0f, -16.0f);
				scrollBarTransform.Find("Sliding Area/Handle").GetComponent<RectTransform>().sizeDelta = new Vector2(16.0f, 16.0f);
				scrollBarTransform.Find("Sliding Area/Handle").GetComponent<Image>().color = new Color(255, 255, 255, 0.5f);
			} else {
				scrollBarObj = DefaultControls.CreateScrollbar(resources);
				scrollBarObj.name = "Scrollbar Vertical";
				RalbeVex.Utils.AY_GameObjectUtils.SetParentAndAlign(scrollBarObj, parent);
				scrollBarObj.GetComponent<UnityEngine.UI.Scrollbar>().SetDirection(UnityEngine.UI.Scrollbar.Direction.BottomToTop, true);
				scrollBarTransform = scrollBarObj.GetComponent<RectTransform>();
				scrollBarTransform.anchorMin = Vector2.right;
				scrollBarTransform.anchorMax = Vector2.one;
				scrollBarTransform.pivot = Vector2.one;
				scrollBarTransform.sizeDelta = new Vector2(16.0f, 0.0f);
				scrollBarTransform.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.15f);
				
				scrollBarTransform.Find("Sliding Area").GetComponent<RectTransform>().sizeDelta = new Vector2(-16.0f, -16.0f);
				scrollBarTransform.Find("Sliding Area/Handle").GetComponent<RectTransform>().sizeDelta = new Vector2(16.0f, 16.0f);
				scrollBarTransform.Find("Sliding Area/Handle").GetComponent<Image>().color = new Color(255, 255, 255, 0.5f);
			}

			return scrollBarObj;
		}

		/// <summary>
		/// Base component for an item view: forwards its pointer events together with its data
		/// item, follows property changes on that item and carries the enter and exit animations.
		/// Subclasses override OnCommitData, OnDataPropertyChanged and MeasureSize to show and size
		/// their item.
		/// </summary>
		public class AY_GridItemViewBase: MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler {
			float _alpha = 1.0f;
			CanvasGroup _canvasGroup;

			GridItem _data;

			/// <summary>
			/// Invoked with the pointer data and this view's item; the grid subscribes in
			/// CreateItemView and unsubscribes before destroying the view.
			/// </summary>
			public GridItemPointerEvent onPointerClick = new GridItemPointerEvent();
			public GridItemPointerEvent onPointerEnter = new GridItemPointerEvent();
			public GridItemPointerEvent onPointerExit = new GridItemPointerEvent();
			public GridItemPointerEvent onPointerDown = new GridItemPointerEvent();

			public class GridItemPointerEvent : UnityEvent<PointerEventData, GridItem> {

			}

			public float alpha {
				get {
					return _alpha;
				}
				set {
					if (_alpha != value) {
						_alpha = value;
						canvasGroup.alpha = value;
					}
				}
			}

			protected virtual CanvasGroup canvasGroup {
				get {
					if (_canvasGroup == null) {
						_canvasGroup = GetComponent<CanvasGroup>();
					}
					if (_canvasGroup == null) {
						_canvasGroup = gameObject.AddComponent<CanvasGroup>();
					}
					return _canvasGroup;
				}
			}

			/// <summary>
			/// Receives the property name and new and old values whenever the bound item changes;
			/// empty here.
			/// </summary>
			protected virtual void OnDataPropertyChanged(string key, System.Object newValue, System.Object oldValue) {
			}

			public GridItem data {
				get {
					return _data;
				}
			}

			/// <summary>
			/// Reached through SendMessage from CreateItemView; moves the change subscription from
			/// the previous item to the new one, so a view listens to one item at a time.
			/// </summary>
			protected virtual void OnCommitData(GridItem item) {
				if (_data != null) {
					_data.OnPropertyChanged -= this.OnDataPropertyChanged;
				}
				_data = item;
				if (_data != null) {
					_data.OnPropertyChanged += this.OnDataPropertyChanged;
				}
			}

			/// <summary>
			/// Unsubscribes so the item no longer calls a destroyed view.
			/// </summary>
			protected virtual void OnDestroy() {
				if (_data != null) {
					_data.OnPropertyChanged -= this.OnDataPropertyChanged;
				}
			}

			protected virtual float noninteractableAlpha {
				get {
					return 0.5f;
				}
			}

			bool _interactable = true;
			public bool interactable {
				get {
					return _interactable;
				}
				// Applies to this view's CanvasGroup even when the value is unchanged: off blocks
				// input and fades to noninteractableAlpha, on restores both.
				set {
					_interactable = value;
					if (value) {
						canvasGroup.interactable = true;
						canvasGroup.blocksRaycasts = true;
						alpha = 1.0f;
					} else {
						canvasGroup.interactable = false;
						canvasGroup.blocksRaycasts = false;
						alpha = noninteractableAlpha;
					}
				}
			}

			public void OnPointerClick(PointerEventData eventData) {
				onPointerClick.Invoke (eventData, _data);
			}

			public void OnPointerEnter(PointerEventData eventData) {
				onPointerEnter.Invoke (eventData, _data);
			}

			public void OnPointerExit(PointerEventData eventData) {
				onPointerExit.Invoke (eventData, _data);
			}

			public void OnPointerDown(PointerEventData eventData) {
				onPointerDown.Invoke (eventData, _data);
			}

			/// <summary>
			/// Used for item heights when m_UseMeasuredItemSize is on; this default returns zero,
			/// so variable heights need an override.
			/// </summary>
			public virtual Vector2 MeasureSize(GridItem item) {
				return Vector2.zero;
			}

			/// <summary>
			/// Animations act on the first child and leave the root, which the layout group places,
			/// alone; a view with no children is not animated.
			/// </summary>
			GameObject GetAnimGameObject() {
				return (transform.childCount > 0) ? transform.GetChild (0).gameObject : null;
			}

			/// <summary>
			/// Start state for PlayEnterAnim: scale 0.85 and fully transparent through a
			/// CanvasGroup added if missing.
			/// </summary>
			public virtual void InitForEnterAnim() {
				GameObject obj = GetAnimGameObject ();
				if(obj == null) {
					return;
				}
				obj.transform.localScale = new Vector3 (0.85f, 0.85f, 1f);
				if (obj.GetComponent<CanvasGroup> () == null) {
					obj.AddComponent<CanvasGroup> ();
				}
				obj.GetComponent<CanvasGroup> ().alpha = 0.0f;
			}

			/// <summary>
			/// Scales back to 1 with an overshooting ease and fades in over 0.3 s.
			/// </summary>
			public virtual void PlayEnterAnim() {
				GameObject obj = GetAnimGameObject ();
				if(obj == null) {
					return;
				}
				AY_Tween.ScaleTo (obj,AY_Tween.Hash (
					"time", 0.3f,
					"x", 1.0f,
					"y", 1.0f,
					"easetype", AY_Tween.EaseType.easeOutBack));
				
				AY_Tween.UGUIFadeTo (obj, AY_Tween.Hash (
					"time", 0.3f,
					"alpha", 1.0f,
					"easetype", AY_Tween.EaseType.easeOutSine));
			}

			/// <summary>
			/// Over 0.2 s shrinks to 0.85, moves toward local y 100 and fades out; the view itself
			/// is not destroyed here.
			/// </summary>
			public virtual void PlayExitAnim() {
				GameObject obj = GetAnimGameObject ();
				if(obj == null) {
					return;
				}
				AY_Tween.ScaleTo (obj,AY_Tween.Hash (
					"time", 0.2f,
					"x", 0.85f,
					"y", 0.85f,
					"easetype", AY_Tween.EaseType.easeInSine));
				
				AY_Tween.MoveTo (obj, AY_Tween.Hash (
					"time", 0.2f,
					"y", 100,
					"islocal", true,
					"easetype", AY_Tween.EaseType.easeInSine));

				AY_Tween.UGUIFadeTo (obj, AY_Tween.Hash (
					"time", 0.2f,
					"alpha", 0.0f,
					"easetype", AY_Tween.EaseType.easeInSine));
			}
		}

		public delegate void PropertyChanged(string key, System.Object newValue, System.Object oldValue);
		/// <summary>
		/// Data for one entry. Each setter raises OnPropertyChanged with the property name only
		/// when the value actually changes; index, layout slot, selection and view are looked up
		/// through owner on every read and give -1, false or null without one.
		/// </summary>
		public class GridItem {
			public AY_GridView owner;
			private string _caption;
			private string _desc;
			private Sprite _icon;
			private object _args;
			private bool _interactable = true;

			public event PropertyChanged OnPropertyChanged;

			public string caption {
				get {
					return _caption;
				}
				set {
					if (_caption != value) {
						var old = _caption;
						_caption = value;
						if (OnPropertyChanged != null) {
							OnPropertyChanged("caption", value, old);
						}
					}
				}
			}

			public string desc {
				get {
					return _desc;
				}
				set {
					if (_desc != value) {
						var old = _desc;
						_desc = value;
						if (OnPropertyChanged != null) {
							OnPropertyChanged("desc", value, old);
						}
					}
				}
			}

			public Sprite icon {
				get {
					return _icon;
				}
				set {
					if (_icon != value) {
						var old = _icon;
						_icon = value;
						if (OnPropertyChanged != null) {
							OnPropertyChanged("icon", value, old);
						}
					}
				}
			}

			public object args {
				get {
					return _args;
				}
				set {
					if (_args != value) {
						var old = _args;
						_args = value;
						if (OnPropertyChanged != null) {
							OnPropertyChanged("args", value, old);
						}
					}
				}
			}

			public bool interactable {
				get {
					return _interactable;
				}
				set {
					if (_interactable != value) {
						var old = _interactable;
						_interactable = value;
						if (OnPropertyChanged != null) {
							OnPropertyChanged("interactable", value, old);
						}
					}
				}
			}

			/// <summary>
			/// Linear search through the owner's collection on each read; -1 once the item is
			/// removed.
			/// </summary>
			public int itemIndex {
				get {
					return owner != null ? owner.ItemIndexOf(this) : -1;
				}
			}

			/// <summary>
			/// Element 1 of ItemLayoutIndexOf, the vertical slot; colIndex takes element 0.
			/// </summary>
			public int rowIndex {
				get {
					return owner != null ? owner.ItemLayoutIndexOf(this)[1] : -1;
				}
			}

			public int colIndex {
				get {
					return owner != null ? owner.ItemLayoutIndexOf(this)[0] : -1;
				}
			}

			public bool selected {
				get {
					return owner != null ? owner.ItemInSelection(this) : false;
				}
			}

			public GameObject gameObject {
				get {
					AY_GridItemViewBase view = null;
					if(owner != null) {
						view = owner.ItemToView(this);
					}
					// The second test uses Unity's object truth check, so a view already destroyed
					// but still in the dictionary also gives null.
					return (view != null && view) ? view.gameObject : null; 

				}
			}

			public override string ToString() {
				// Doubled braces print literal braces around the fields.
				return string.Format("{{itemIndex:{0}, caption:{1}, interactable:{2}}}", itemIndex, caption, interactable);
			}
		}
	}
}
