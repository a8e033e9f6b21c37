/*
 * Shows a picture stored as a Resources TextAsset on a UI Image. Load makes a blank 1x1 texture
 * and LoadTexture decodes the asset bytes into it. LoadTexture can also fill in the colour of
 * transparent pixels from their neighbours. Load then wraps the result in a centred full-rect
 * sprite. A static cache, filled only when LoadTexture is called with cache true, lets
 * FetchTexture hand textures back by path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StreamTextureLoader : MonoBehaviour
{
    [SerializeField]
    private string m_SpritePath;

    [SerializeField]
    private Image m_DisplayImage;

    [SerializeField]
    private bool m_FixWhiteBorder;

    [SerializeField]
    private bool m_SetNativeSize = true;

    [SerializeField]
    private bool m_LoadOnStart = true;

    private static Dictionary<string, Texture2D> cachedDict = new Dictionary<string, Texture2D>();

    void Start()
    {
        if (m_LoadOnStart)
        {
            Load();
        }
    }

    public void Load()
    {
        if (m_DisplayImage == null)
        {
            m_DisplayImage = GetComponent<Image>();
        }

        if (m_DisplayImage != null)
        {
            Texture2D texture = GetTextureDefault();
            // cache is false here, so each component decodes its own texture. If another caller
            // has already cached the path, or the asset is missing, the texture stays the blank
            // 1x1 one.
            LoadTexture(m_SpritePath, ref texture, false, m_FixWhiteBorder);
            m_DisplayImage.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f, 1u, SpriteMeshType.FullRect);
            if (m_SetNativeSize)
            {
                m_DisplayImage.SetNativeSize();
            }
        }
    }

    public static Texture2D GetTextureDefault()
    {
        // A 1x1 placeholder with no mipmaps and linear colour; LoadImage resizes it to the decoded
        // image.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false, true);
        texture.filterMode = FilterMode.Bilinear;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.anisoLevel = 0;
        return texture;
    }

    public static Texture2D FetchTexture(string path)
    {
        if (cachedDict.ContainsKey(path))
        {
            return cachedDict[path];
        }
        return null;
    }

    public static void LoadTexture(string path, ref Texture2D texture, bool cache = true, bool fixWhiteBorder = true)
    {
        // A cached path returns at once and leaves the passed texture untouched; FetchTexture
        // gives the cached one.
        if (cachedDict.ContainsKey(path))
        {
            return;
        }

        TextAsset textAsset = Resources.Load<TextAsset>(path);
        if (textAsset != null)
        {
            texture.LoadImage(textAsset.bytes);
            if (fixWhiteBorder)
            {
                FixTransparency(texture);
            }
            if (cache)
            {
                cachedDict.Add(path, texture);
            }
        }
    }

    private static void FixTransparency(Texture2D texture)
    {
        Color32[] pixels = texture.GetPixels32();
        int width = texture.width;
        int height = texture.height;
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                int index = y * width + x;
                Color32 pixel = pixels[index];
                // Only the RGB of fully transparent pixels changes and alpha stays 0. Under
                // bilinear filtering the edge then blends toward the neighbour's colour instead of
                // the hidden one.
                if (pixel.a == 0)
                {
                    bool done = false;
                    // Neighbours are tried in the order left, right, previous row, next row.
                    // Pixels filled earlier in the scan still have alpha 0, so they never serve as
                    // a source.
                    if (!done && x > 0)
                    {
                        done = TryAdjacent(ref pixel, pixels[index - 1]);
                    }
                    if (!done && x < width - 1)
                    {
                        done = TryAdjacent(ref pixel, pixels[index + 1]);
                    }
                    if (!done && y > 0)
                    {
                        done = TryAdjacent(ref pixel, pixels[index - width]);
                    }
                    if (!done && y < height - 1)
                    {
                        done = TryAdjacent(ref pixel, pixels[index + width]);
                    }
                    pixels[index] = pixel;
                }
            }
        }
        texture.SetPixels32(pixels);
        // Apply uploads the changed pixels to the GPU.
        texture.Apply();
    }

    private static bool TryAdjacent(ref Color32 pixel, Color32 adjacent)
    {
        if (adjacent.a == 0)
        {
            return false;
        }
        pixel.r = adjacent.r;
        pixel.g = adjacent.g;
        pixel.b = adjacent.b;
        return true;
    }
}
