/*
 * Presents the interstitial ad as a popup on the UI canvas: a tinted full-screen mask, the ad
 * image as a clickable button, and a close button at its corner. One instance is created from a
 * Resources prefab on the first Show and reused afterwards. Each Show sizes the image to fit the
 * canvas above any banner, records an impression, pauses the game and animates the popup in.
 * Closing from the close button, from Hide or on app resume runs the reverse animation, then
 * deactivates the view, resumes the game and clears the shown flag. Clicking the image opens the
 * ad's target and records a click.
 */
using System.Collections;
using RalbeVex.Public;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace RalbeVex.Private
{
    public class AY_ScreenAdsView : MonoBehaviour
    {
        /// <summary>
        /// The shared view. It is created on the first Show and only deactivated on close, never
        /// destroyed here.
        /// </summary>
        static private AY_ScreenAdsView screenAdsView;
        /// <summary>
        /// Provider name sent with every impression and click record.
        /// </summary>
        const string adProvider = "sas";
        [SerializeField]
        private Button adImageButton;
        [SerializeField]
        private Button adImageCloseButton;

        private JSONNode adDataJson;
        private string adTag;

        private float timeScaleBeforeAdShow;

        /// <summary>
        /// True from Show until the close animation finishes, including the time the close
        /// animation runs.
        /// </summary>
        private bool isAdShowed = false;
        /// <summary>
        /// True while the close animation runs, so repeated close requests do not start another
        /// animation.
        /// </summary>
        private bool adHiding = false;
        /// <summary>
        /// Banner height, taken off the available canvas height and used to raise the popup's
        /// resting position.
        /// </summary>
        private float adBannerHeight = 0;
        /// <summary>
        /// Counts OnApplicationPause calls so the first one can be handled differently.
        /// </summary>
        private int onSystemCallCount = 0;
        /// <summary>
        /// Close-button sprite, built from resources on the first Init and reused afterwards.
        /// </summary>
        private Sprite adXSprite;

        public AY_ScreenAdsView()
        {
        }

        static public void Show(JSONNode adData, string _adTag, Sprite imageSprite)
        {
            if (screenAdsView == null)
            {
                GameObject screenAdsViewPrefab = Resources.Load<GameObject>("AYPrefabs/AY_ScreenAdsView");
                screenAdsView = Instantiate<GameObject>(screenAdsViewPrefab).GetComponent<AY_ScreenAdsView>();
                // Display Ad images on popup layer
                screenAdsView.transform.SetParent(AY_Utils.GetCanvasRoot().transform, false);
            }
            // Deactivating first stops any coroutine still running on the view, and adHiding is
            // reset to match. Init reactivates the view.
            screenAdsView.gameObject.SetActive(false);
            screenAdsView.adHiding = false;
            
            // Display Ad images on popup layer
            screenAdsView.transform.SetAsLastSibling();
            screenAdsView.Init(adData, _adTag, imageSprite);
            screenAdsView.isAdShowed = true;
        }

        static public void Hide()
        {
            if (screenAdsView != null)
            {
                screenAdsView.OnAdCloseClick();
            }
        }

        static public bool IsAdShowed()
        {
            if (screenAdsView != null)
            {
                return screenAdsView.isAdShowed;
            }
            return false;
        }

        public void Init(JSONNode adData, string _adTag, Sprite imageSprite)
        {
            adDataJson = adData;
            adTag = _adTag;
            float imageWidth = imageSprite.rect.width;
            float imageHeight = imageSprite.rect.height;
            float canvasWidth = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.width;
            float canvasHeight = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.height;

            if (AY_AdsUtils.IsADBannerShow())
            {
                adBannerHeight = AY_AdsUtils.GetADBannerHeight();
                canvasHeight -= adBannerHeight;
            }

            // The scale for display, 9 / 10 is scale
            float adBtnWidth = canvasWidth / 10f * 9f;
            float adBtnHeight = adBtnWidth * imageHeight / imageWidth;
            // Fits the image into nine tenths of the canvas and keeps its aspect ratio. For
            // example, a 600x1000 image on a 1080x1920 canvas has a ratio of 1.67, which is below
            // 1.78, so it is width-bound at 972x1620. A relatively taller image is instead bound
            // to nine tenths of the canvas height.
            if (imageHeight / imageWidth < canvasHeight / canvasWidth)
            {
                adBtnWidth = canvasWidth / 10f * 9f;
                adBtnHeight = adBtnWidth * imageHeight / imageWidth;
            }
            else
            {
                adBtnHeight = canvasHeight / 10f * 9f;
                adBtnWidth = adBtnHeight / imageHeight * imageWidth;
            }
            adImageButton.image.sprite = imageSprite;
            adImageButton.GetComponent<RectTransform>().sizeDelta = new Vector2(adBtnWidth, adBtnHeight);
            // Removing before adding keeps the reused instance from gaining one more listener on
            // every Show.
            adImageButton.onClick.RemoveListener(OnAdClick);
            adImageButton.onClick.AddListener(OnAdClick);

            int adImageCloseButtonWidth = 72;
            int adImageCloseButtonHeight = 72;
            int adImageCloseButtonLeft = -40;
            int adImageCloseButtonTop = -40;

            // The 72-pixel size and -40 offset are in source-image pixels: they are scaled by
            // displayed width over image width, then doubled. For a 600-wide image shown 972 wide,
            // the button becomes about 233 square and is offset by about -130 on both axes.
            float scaledAdImageCloseButtonWidth = adBtnWidth * adImageCloseButtonWidth / imageWidth * 2f;
            float scaledAdImageCloseButtonHeight = adBtnWidth * adImageCloseButtonHeight / imageWidth * 2f;
            float scaledAdImageCloseButtonLeft = adBtnWidth * adImageCloseButtonLeft / imageWidth * 2f;
            float scaledAdImageCloseButtonTop = adBtnWidth * adImageCloseButtonTop / imageWidth * 2f;

            adImageCloseButton.GetComponent<RectTransform>().sizeDelta = new Vector2(scaledAdImageCloseButtonWidth, scaledAdImageCloseButtonHeight);
            adImageCloseButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(scaledAdImageCloseButtonLeft, scaledAdImageCloseButtonTop);
            if (adXSprite == null)
            {
                TextAsset adXImage = Resources.Load<TextAsset>(string.Format("AYImages/{0}", "btn_close"));
                adXSprite = AY_AdsUtils.CreateSprite(adXImage.bytes);
            }
            adImageCloseButton.image.sprite = adXSprite;
            adImageCloseButton.onClick.RemoveListener(OnAdCloseClick);
            adImageCloseButton.onClick.AddListener(OnAdCloseClick);

            // Records the impression each time the view is set up, before the show animation
            // starts.
            HandleInterstitialLoaded();

            // The object must be active before StartCoroutine, because coroutines cannot start on
            // an inactive GameObject.
            gameObject.SetActive(true);
            StartCoroutine(ShowAdAnimation());
        }

        /// <summary>
        /// Pauses the game, then over 0.3 seconds grows the image from zero scale to full size. The
        /// image moves from the canvas's top-left offset to the centre, raised by half the banner
        /// height, while the mask fades from transparent to half opacity.
        /// </summary>
        private IEnumerator ShowAdAnimation()
        {
            AY_AdsUtils.PauseGame("game");
            Vector3 originalScale = new Vector3(0f, 0f, 1f);
            Vector3 destScale = new Vector3(1f, 1f, 1f);
            float canvasWidth = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.width;
            float canvasHeight = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.height;
            Vector3 originalPosition = new Vector3(-canvasWidth / 2f, canvasHeight / 2f, adImageButton.transform.position.z);
            Vector3 destPosition = new Vector3(0f, adBannerHeight / 2f, adImageButton.transform.position.z);

            Image maskImage = GetComponent<Image>();
            Color originalColor = new Color(maskImage.color.r, maskImage.color.g, maskImage.color.b, 0f);
            Color destColor = new Color(maskImage.color.r, maskImage.color.g, maskImage.color.b, 0.5f);
            yield return StartCoroutine(ScreenAdAnimation(originalScale, destScale, originalPosition, destPosition, originalColor, destColor, 0.3f));
        }

        /// <summary>
        /// Runs the mirror animation from the image's current scale and position towards zero at
        /// the bottom-right offset. It then deactivates the view, resumes the game and clears both
        /// flags, so isAdShowed stays true during the 0.3-second close.
        /// </summary>
        private IEnumerator CloseAdAnimation()
        {
            adHiding = true;
            Vector3 originalScale = adImageButton.transform.localScale;
            Vector3 destScale = new Vector3(0f, 0f, 1f);
            float canvasWidth = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.width;
            float canvasHeight = AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().rect.height;
            Vector3 originalPosition = adImageButton.transform.localPosition;
            Vector3 destPosition = new Vector3(canvasWidth / 2f, -canvasHeight / 2f, adImageButton.transform.position.z);

            Image maskImage = GetComponent<Image>();
            Color originalColor = maskImage.color;
            Color destColor = new Color(maskImage.color.r, maskImage.color.g, maskImage.color.b, 0f);
            yield return StartCoroutine(ScreenAdAnimation(originalScale, destScale, originalPosition, destPosition, originalColor, destColor, 0.3f));
            screenAdsView.gameObject.SetActive(false);
            AY_AdsUtils.ResumeGame("game");
            adHiding = false;
            isAdShowed = false;
        }

        /// <summary>
        /// Interpolates the mask colour and the image's scale and position by elapsed unscaled
        /// time, so the animation runs whatever Time.timeScale is. The loop usually ends short of
        /// the targets, so the end values are then set exactly. At 60 frames per second, 0.3
        /// seconds takes about 18 frames.
        /// </summary>
        private IEnumerator ScreenAdAnimation(Vector3 originalScale, Vector3 destScale, Vector3 originalPosition, Vector3 destPosition, Color originalColor, Color destColor, float duration)
        {
            float progress = 0f;
            Image maskImage = GetComponent<Image>();
            while (progress < duration)
            {
                maskImage.color = Color.Lerp(originalColor, destColor, progress / duration);
                adImageButton.transform.localScale = Vector3.Lerp(originalScale, destScale, progress / duration);
                adImageButton.transform.localPosition = Vector3.Lerp(originalPosition, destPosition, progress / duration);
                progress += Time.unscaledDeltaTime;
                yield return null;
            }

            maskImage.color = destColor;
            adImageButton.transform.localScale = destScale;
            adImageButton.transform.localPosition = destPosition;
        }

        private void OnAdClick()
        {
            // The ad's target comes from its JSON data. The popup stays open after the click.
            AY_AdsUtils.OpenAdUrl(adDataJson);
            AY_AdsUtils.RecordScreenAdClicked(adProvider, adTag);
        }

        /// <summary>
        /// Ignored while a close is already animating, so ResumeGame and the flag resets run once
        /// per close.
        /// </summary>
        private void OnAdCloseClick()
        {
            if (adHiding)
            {
                return;
            }
            StartCoroutine(CloseAdAnimation());
        }

        private void HandleInterstitialLoaded()
        {
            AY_AdsUtils.RecordScreenAdShowed(adProvider, adTag);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // The first resume notification is ignored
            this.onSystemCallCount = this.onSystemCallCount + 1;
            // The first call does nothing whether it reports a pause or a resume. After that, each
            // resume (pauseStatus false) starts the close sequence, and pauses do nothing.
            if (this.onSystemCallCount == 1)
            {
                if (pauseStatus == false)
                {
                    return;
                }
            }
            if (pauseStatus == false)
            {
                this.OnAdCloseClick();
            }
        }
    }
}
