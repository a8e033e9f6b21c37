/*
 * Shows an interstitial ad image named by ad JSON data. The image is loaded from bundled
 * resources, then from an on-disk cache, and otherwise downloaded. On a cache miss,
 * ShowInterstitial runs the DownAdsImage coroutine on the AY_Helper instance, which calls back
 * with a sprite or null after waiting at most half a second. Display, visibility checks and hiding
 * are delegated to AY_ScreenAdsView. Downloaded bytes are written to the cache so later shows can
 * skip the download.
 */
using RalbeVex.Public;
using SimpleJSON;
using UnityEngine;

namespace RalbeVex.Private
{
    public class AY_ScreenAds
    {
        public AY_ScreenAds()
        {
        }

        /// <summary>
        /// The image name comes from the "img" field of adData. On a cache miss the ad is shown
        /// later, when the download callback supplies a sprite. It is not shown at all if the
        /// callback gets null.
        /// </summary>
        public static void ShowInterstitial(JSONNode adData, string adTag)
        {
            string img = adData["img"].Value;

            Sprite imageSprite = GetCacheImage(img);
            if (imageSprite != null)
            {
                AY_ScreenAdsView.Show(adData, adTag, imageSprite);
            } else
            {
                AY_Helper.GetInstance().StartCoroutine(
                    DownAdsImage(img, (Sprite downloadImageSprite) => {
                        if (downloadImageSprite != null)
                        {
                            AY_ScreenAdsView.Show(adData, adTag, downloadImageSprite);
                        }
                        else
                        {
                            AY_DebugForAY.Log("ads", "AY_ScreenAds: Download image timeout");
                        }
                    })
                );
            }
        }

        public static bool IsInterstitialShowed()
        {
            return AY_ScreenAdsView.IsAdShowed();
        }

        public static void HideInterstitial()
        {
            AY_ScreenAdsView.Hide();
        }

        /// <summary>
        /// Polls the request once per frame for up to 0.5 seconds of unscaled time, so the wait
        /// ignores Time.timeScale. A finished, error-free request hands the callback a sprite
        /// immediately. Otherwise the callback gets null, and the coroutine keeps waiting for the
        /// request so the image can still be cached.
        /// </summary>
        private static System.Collections.IEnumerator DownAdsImage(string imageName, System.Action<Sprite> callback)
        {
            string urlFormat = "http://ads.example/img/{0}";
            string url = string.Format(urlFormat, imageName);
            WWW www = new WWW(url);
            float timeout = 0.5f;
            float startTime = Time.unscaledTime;
            while (Time.unscaledTime - startTime < timeout)
            {
                if (www.isDone)
                {
                    break;
                }
                yield return 0;
            }
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                if (callback != null)
                {
                    callback(AY_AdsUtils.CreateSprite(www.bytes));
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(null);
                }
                yield return www;
            }
            // Reached from both branches. A download that completed after the timeout is still
            // cached, but only when the path is accepted and no file exists there yet.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                string imageFilePath = GetCacheImagePath(imageName);
                if (imageFilePath != null && !System.IO.File.Exists(imageFilePath))
                {
                    AY_File.WriteToFileByFullPath(imageFilePath, www.bytes);
                }
            }
            www.Dispose();
        }

        /// <summary>
        /// Looks first for a bundled TextAsset under Resources/AdsImages. If the asset is missing,
        /// reading image.bytes throws, and the empty catch lets the method fall back to the disk
        /// cache. Returns null when neither source has the image.
        /// </summary>
        private static Sprite GetCacheImage(string imageName)
        {
            Sprite imageSprite = null;
            try
            {
                TextAsset image = Resources.Load<TextAsset>(string.Format("AdsImages/{0}", imageName));
                Texture2D screenImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                screenImage.LoadImage(image.bytes);
                Rect spriteSize = new Rect(0, 0, screenImage.width, screenImage.height);
                imageSprite = Sprite.Create(screenImage, spriteSize, new Vector2(0.5f, 0.5f));
            } catch
            {
            }
            if (imageSprite == null)
            {
                string imageFilePath = GetCacheImagePath(imageName);
                if (imageFilePath != null && System.IO.File.Exists(imageFilePath))
                {
                    Texture2D screenImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                    screenImage.LoadImage(System.IO.File.ReadAllBytes(imageFilePath));
                    Rect spriteSize = new Rect(0, 0, screenImage.width, screenImage.height);
                    imageSprite = Sprite.Create(screenImage, spriteSize, new Vector2(0.5f, 0.5f));
                }
            }
            return imageSprite;
        }

        /// <summary>
        /// Builds the cache path and returns null unless its full form lies strictly inside the
        /// AdsImages directory. This rejects names whose ".." segments or rooted form resolve
        /// elsewhere, and an empty name that resolves to the directory itself. Any exception from
        /// GetFullPath also yields null.
        /// </summary>
        private static string GetCacheImagePath(string imageName)
        {
            string imageFilePath = AY_File.GetInternalStoragePath() + "/AdsImages/" + imageName;
            try
            {
                string cacheDir = System.IO.Path.GetFullPath(AY_File.GetInternalStoragePath() + "/AdsImages/");
                string fullPath = System.IO.Path.GetFullPath(imageFilePath);
                if (fullPath.Length <= cacheDir.Length || !fullPath.StartsWith(cacheDir, System.StringComparison.Ordinal))
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }
            return imageFilePath;
        }
    }
}
