/*
 * Puts a sprite from an asset bundle under StreamingAssets onto a UI Image. Load hides the image
 * by zeroing its alpha, wraps the request in a LoadEntity and runs LoadBundle. LoadBundle queues
 * the entity under the bundle's full path, opens the bundle from disk or over WWW, gives the
 * sprite to the queued entities, restores their colours and unloads the bundle. Both dictionaries
 * are static, so requests from all instances for one bundle meet in one queue. LoadInEditor does
 * the same synchronously for one image.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;


public class BundleTextureLoader : MonoBehaviour
{
    [SerializeField]
    private string m_BundlePath;

    [SerializeField]
    private string m_SpritePath;

    [SerializeField]
    private Image m_DisplayImage;

    [SerializeField]
    private bool m_SetNativeSize = true;

    [SerializeField]
    private bool m_LoadOnStart = true;

    /// <summary>
    /// Maps a full bundle path to its open bundle; during a WWW download the key exists with a null
    /// value, marking the bundle as in progress.
    /// </summary>
    private static Dictionary<string, AssetBundle> bundleDict = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Entities waiting on each bundle path; the coroutine that ends up with a non-null bundle
    /// serves and clears the whole list.
    /// </summary>
    private static Dictionary<string, List<LoadEntity>> entityDict = new Dictionary<string, List<LoadEntity>>();

    void Start()
    {
        if (m_LoadOnStart)
        {
            Load();
        }
    }

    private string GetBundleFullPath(string bundlePath)
    {
        string fullPath = null;
        fullPath = Path.Combine(Application.streamingAssetsPath, "bundles/android/" + bundlePath);
        return fullPath;
    }

    private IEnumerator LoadBundle(LoadEntity entity)
    {
        string filePath = GetBundleFullPath(entity.bundlePath);
        if (!entityDict.ContainsKey(filePath))
        {
            entityDict.Add(filePath, new List<LoadEntity>());
        }
        entityDict[filePath].Add(entity);

        AssetBundle assetBundle;
        // True only for the coroutine that starts the load. A later request while a download is
        // pending gets a null bundle and false, so it leaves its entity queued and ends; the
        // downloading coroutine then serves it.
        bool loading = !bundleDict.ContainsKey(filePath);
        if (bundleDict.ContainsKey(filePath))
        {
            assetBundle = bundleDict[filePath];
        }
        else if (filePath.Contains("://"))
        {
            WWW www = new WWW(filePath);
            // The key is reserved before yielding so requests arriving during the download see the
            // bundle as in progress.
            bundleDict.Add(filePath, null);
            yield return www;
            assetBundle = www.assetBundle;
            www.Dispose();
            bundleDict[filePath] = assetBundle;
        }
        else
        {
            assetBundle = AssetBundle.LoadFromFile(filePath);
            bundleDict.Add(filePath, assetBundle);
        }

        yield return null;

        if (assetBundle != null)
        {
            foreach (LoadEntity loadEntity in entityDict[filePath])
            {
                if (loadEntity.displayImage != null)
                {
                    Sprite sprite = assetBundle.LoadAsset<Sprite>(loadEntity.assetPath);
                    loadEntity.displayImage.sprite = sprite;
                    loadEntity.displayImage.color = loadEntity.initColor;
                    if (loadEntity.setNativeSize)
                    {
                        loadEntity.displayImage.SetNativeSize();
                    }
                }
            }
            entityDict.Remove(filePath);
            bundleDict.Remove(filePath);
            // Passing false releases the bundle but keeps the sprites already taken from it alive.
            assetBundle.Unload(false);
        }
        else if (loading)
        {
            // A failed load drops both entries, so a later request for this path tries again.
            entityDict.Remove(filePath);
            bundleDict.Remove(filePath);
        }
    }

    public void Load()
    {
        if (m_DisplayImage == null)
        {
            m_DisplayImage = GetComponent<Image>();
        }

        // The entity is built before the alpha is zeroed, so it captures the visible colour that
        // LoadBundle restores after loading.
        LoadEntity entity = new LoadEntity(m_BundlePath, m_SpritePath, m_DisplayImage, m_SetNativeSize);

        if (m_DisplayImage != null)
        {
            Color color = m_DisplayImage.color;
            m_DisplayImage.color = new Color(color.r, color.g, color.b, 0f);
        }

        // The coroutine runs on GameApp.Instance rather than on this component.
        GameApp.Instance.StartCoroutine(LoadBundle(entity));
    }

    public void LoadInEditor()
    {
        string filePath = GetBundleFullPath(m_BundlePath);
        AssetBundle assetBundle = null;
        if (bundleDict.ContainsKey(filePath))
        {
            assetBundle = bundleDict[filePath];
        }
        else
        {
            assetBundle = AssetBundle.LoadFromFile(filePath);
            bundleDict.Add(filePath, assetBundle);
        }

        if (assetBundle != null)
        {
            if (m_DisplayImage == null)
            {
                m_DisplayImage = GetComponent<Image>();
            }

            if (m_DisplayImage != null)
            {
                m_DisplayImage.sprite = assetBundle.LoadAsset<Sprite>(m_SpritePath);
                if (m_SetNativeSize)
                {
                    m_DisplayImage.SetNativeSize();
                }
            }

            // The bundle is unloaded right after use, so the next call opens it again from disk.
            bundleDict.Remove(filePath);
            assetBundle.Unload(false);
        }
    }

    public class LoadEntity
    {
        public string bundlePath;
        public string assetPath;
        private Color _initColor;
        private Image _displayImage;
        public bool setNativeSize = true;

        public LoadEntity(string bundlePath, string assetPath, Image displayImage = null, bool setNativeSize = true)
        {
            this.bundlePath = bundlePath;
            this.assetPath = assetPath;
            this.displayImage = displayImage;
            this.setNativeSize = setNativeSize;
        }

        public Color initColor
        {
            get
            {
                return _initColor;
            }
        }

        /// <summary>
        /// Setting an image also records its current colour as initColor; a null image leaves the
        /// earlier colour in place.
        /// </summary>
        public Image displayImage
        {
            get
            {
                return _displayImage;
            }
            set
            {
                _displayImage = value;
                if (_displayImage != null)
                {
                    _initColor = _displayImage.color;
                }
            }
        }
    }
}
