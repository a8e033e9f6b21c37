/*
 * Produces thumbnail sprites of word-grid levels, one at a time. FetchThumbnail returns a cached
 * sprite at once, attaches to a matching pending request, or queues a new one. CreateNext takes
 * the head of the queue, writes its letters into the prebuilt grid for that map size, and captures
 * the grid through ScreenshotCapturer. It then turns the texture into a sprite and moves on.
 * CreateLevelGrids builds the six hidden grids, one per size from 2 to 7, that CreateNext fills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelThumbnailCreater : MonoBehaviour
{
    [SerializeField] private GameObject m_CharItemPrefab;
    /// <summary>
    /// Used as the size of every background, character container and captured image.
    /// </summary>
    [SerializeField] private Vector2 m_GridSize = new Vector2(194.0f, 194.0f);
    [SerializeField] private Sprite[] m_LevelBg = new Sprite[0];
    /// <summary>
    /// These per-size settings line up with mapSizes, as does m_LevelBg: index 0 is size 2 and
    /// index 5 is size 7, so each array needs six entries.
    /// </summary>
    [SerializeField] private int[] m_CharFontSizes = new int[] { 60, 46, 36, 26, 22, 18 };
    [SerializeField] private Vector2[] m_Spacing =
        {
            new Vector2( 3.0f, 3.0f ),
            new Vector2( 3.0f, 3.0f ),
            new Vector2( 2.0f, 2.0f ),
            new Vector2( 1.0f, 1.0f ),
            new Vector2( 1.0f, 1.0f ),
            new Vector2( 1.0f, 1.0f )
         };
    [SerializeField] private GameObject[] m_LevelGrids = new GameObject[0];

    /// <summary>
    /// Found lazily as the first LevelThumbnailCreater in the scene, then kept.
    /// </summary>
    private static LevelThumbnailCreater _instance = null;
    public static LevelThumbnailCreater instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<LevelThumbnailCreater>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// A null value marks a cached request still in progress; a sprite marks a finished one.
    /// </summary>
    private Dictionary<string, Sprite> cachedDict = new Dictionary<string, Sprite>();
    /// <summary>
    /// Any map size not listed here gets index -1 and fails when the per-size arrays are read.
    /// </summary>
    private int[] mapSizes = new[] { 2, 3, 4, 5, 6, 7 };
    private class ThumbnailItem
    {
        public string queue;
        public int mapSize;
        public bool cache;
        public System.Action<Sprite> callback;

        public ThumbnailItem( string queue = null, int mapSize = 2, bool cache = true )
        {
            this.queue = queue;
            this.mapSize = mapSize;
            this.cache = cache;
        }
    }
    private List<ThumbnailItem> thumbnailQueue = new List<ThumbnailItem>();

    private void Awake()
    {
        for (int i = 0; i < m_LevelGrids.Length; i++)
        {
            m_LevelGrids[i].SetActive( false );
        }
    }

    private int GetMapSizeIndex( int mapSize )
    {
        var list = new List<int>( mapSizes );
        return list.IndexOf( mapSize );
    }

    private Vector2 CalcCellSize( int mapSize )
    {
        int idx = GetMapSizeIndex( mapSize );
        // With grid 194, spacing 3 and mapSize 2: (194 - 3 * (2 - 1)) / 2 = 95.5 per side.
        return new Vector2( (m_GridSize.x - m_Spacing[idx].x * (mapSize - 1f)) / mapSize, (m_GridSize.y - m_Spacing[idx].y * (mapSize - 1f)) / mapSize );
    }

    /// <summary>
    /// Returns the first queued item with the same queue string, or null if none is pending.
    /// </summary>
    private ThumbnailItem GetThumbnailItem( string queue )
    {
        ThumbnailItem pendingItem = null;
        for (int i = 0; i < thumbnailQueue.Count; i++)
        {
            var queuedItem = thumbnailQueue[i];
            if (queuedItem.queue == queue) { pendingItem = queuedItem; break; }
        }

        return pendingItem;
    }

    private IEnumerator CreateNext()
    {
        yield return null;

        // The head stays in the list until the end. A FetchThumbnail during this work therefore
        // sees a count above 1 and does not start a second chain.
        var item = thumbnailQueue[0];

        int mapSize = item.mapSize;
        int idx = GetMapSizeIndex( mapSize );
        var gridGo = levelGrids[idx];
        var charItems = gridGo.GetComponentsInChildren<ThumbnailCharItem>();
        for (int i = 0; i < charItems.Length; i++)
        {
            // Rows are read in reverse, so the first child takes the last row of queue. With
            // mapSize 3, child 0 takes index 6, child 4 takes index 4 and child 8 takes index 2.
            charItems[i].SetText( item.queue.Substring( (mapSize - Mathf.FloorToInt( i / mapSize ) - 1) * mapSize + i % mapSize, 1 ) );
        }

        ScreenshotCapturer.instance.CaptureGameObject( levelGrids[idx], gridSize, false, ( Texture2D texture ) =>
        {
            Sprite sprite = Sprite.Create( texture, new Rect( 0.0f, 0.0f, texture.width, texture.height ), new Vector2( 0.5f, 0.5f ) );

            if (item.cache)
            {
                // Uses the indexer rather than Add, so this also works after ClearCache has
                // removed the placeholder.
                cachedDict[item.queue] = sprite;
            }

            if (item.callback != null)
            {
                item.callback( sprite );
            }

            // Cleared so that the callbacks cannot fire twice.
            item.callback = null;
        } );

        yield return null;

        // Removed only after the capture call and one more frame; the next request then starts in
        // a new coroutine.
        thumbnailQueue.RemoveAt( 0 );
        if (thumbnailQueue.Count > 0)
        {
            StartCoroutine( CreateNext() );
        }
    }

    /// <summary>
    /// For a cached sprite, the callback runs synchronously inside this call; otherwise it waits
    /// for the capture of the pending item.
    /// </summary>
    public void FetchThumbnail( string queue, int mapSize, bool cache = true, System.Action<Sprite> callback = null )
    {
        if (cachedDict.ContainsKey( queue ))
        {
            if (cachedDict[queue] != null)
            {
                if (callback != null)
                {
                    callback( cachedDict[queue] );
                }
            }
            else
            {
                // A null entry means the same queue is still pending, so the callback joins that
                // request instead of queueing it again.
                GetThumbnailItem( queue ).callback += callback;
            }
        }
        else
        {
            var item = new ThumbnailItem( queue, mapSize, cache );
            item.callback += callback;
            thumbnailQueue.Add( item );
            // Only cached requests get a placeholder, so repeated uncached requests for one queue
            // are each captured separately.
            if (cache) cachedDict.Add( queue, null );
            // Starts the chain only when the queue was empty; otherwise the running chain reaches
            // this item.
            if (thumbnailQueue.Count == 1)
            {
                StartCoroutine( CreateNext() );
            }
        }

    }

    public void ClearCache()
    {
        // Also drops placeholders, so a later request for a queue still pending is queued again
        // rather than merged.
        cachedDict.Clear();
    }

    public Vector2 gridSize
    {
        get { return m_GridSize; }
    }

    public GameObject[] levelGrids
    {
        get { return m_LevelGrids; }
    }

    public void CreateLevelGrids()
    {
        var tempList = new List<GameObject>();
        m_LevelGrids = new GameObject[0];
        // DestroyImmediate removes the child at once, so childCount drops on each pass. A deferred
        // Destroy would leave this loop spinning.
        while (transform.childCount > 0)
        {
            DestroyImmediate( transform.GetChild( 0 ).gameObject );
        }

        for (int i = 0; i < mapSizes.Length; i++)
        {
            Vector2 cellSize = CalcCellSize( mapSizes[i] );
            // For example, size 3 gives "LevelGrid3-3".
            var levelGrid = new GameObject( "LevelGrid" + mapSizes[i] + "-" + mapSizes[i] );
            levelGrid.AddComponent<RectTransform>();
            levelGrid.transform.SetParent( transform );
            levelGrid.transform.localScale = Vector3.one;
            levelGrid.transform.localPosition = Vector3.zero;
            tempList.Add( levelGrid );

            // Added before the character container, so as the earlier sibling it is drawn behind
            // it.
            var levelBg = new GameObject( "Bg" );
            levelBg.AddComponent<RectTransform>();
            levelBg.transform.SetParent( levelGrid.transform );
            levelBg.transform.localScale = Vector3.one;
            levelBg.transform.localPosition = Vector3.zero;
            (levelBg.transform as RectTransform).sizeDelta = m_GridSize;
            levelBg.AddComponent<Image>().sprite = m_LevelBg[i];

            var charContainer = new GameObject( "CharContainer" );
            charContainer.AddComponent<RectTransform>();
            charContainer.transform.SetParent( levelGrid.transform );
            charContainer.transform.localScale = Vector3.one;
            charContainer.transform.localPosition = Vector3.zero;
            (charContainer.transform as RectTransform).sizeDelta = m_GridSize;
            var grdLayoutGrp = charContainer.AddComponent<GridLayoutGroup>();
            grdLayoutGrp.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            grdLayoutGrp.constraintCount = mapSizes[i];
            grdLayoutGrp.spacing = m_Spacing[i];
            grdLayoutGrp.cellSize = cellSize;
            // Size 7 gives 49 character items.
            int charCount = mapSizes[i] * mapSizes[i];
            for (int j = 0; j < charCount; j++)
            {
                var charItem = Instantiate( m_CharItemPrefab );
                charItem.name = "Char";
                charItem.transform.SetParent( charContainer.transform );
                charItem.transform.localScale = Vector3.one;
                charItem.transform.localPosition = Vector3.zero;
                var charScript = charItem.GetComponent<ThumbnailCharItem>();
                charScript.SetFontSize( m_CharFontSizes[i] );
            }
        }

        m_LevelGrids = tempList.ToArray();

        for (int i = 0; i < m_LevelGrids.Length; i++)
        {
            m_LevelGrids[i].SetActive( false );
        }
    }
}
