/*
 * Starts the SDK and tracks the app's lifecycle. Init runs each subsystem's setup and compares the
 * stored SDK and app version codes to detect upgrades. It then starts a session, which schedules
 * the AY_Api base request, and registers onSystemCall for pause and resume. Persistent state lives
 * in the "sys" section of AY_Data: version codes, version history, open count, session and suspend
 * times. DoResponse copies server parameters into "appparams", and the remaining helpers cover
 * support mail, store rating links, Android back handling and keyboard-height polling.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using RalbeVex.Private;

namespace RalbeVex.Public
{
    public class AY_RalbeVex
    {
        public const string logTag = "ay";

        /// <summary>
        /// Created lazily by GetAYCanvas from a Resources prefab.
        /// </summary>
        private static Canvas ayCanvas;
        /// <summary>
        /// UTC time string of the last pause; null until the first pause in this process, so the
        /// first resume always starts a new session.
        /// </summary>
        private static string timeSuspend;
        /// <summary>
        /// Set by CheckVersion when the stored app version differs and the app had run before.
        /// </summary>
        private static bool isJustUpdated;
        private static int versionBeforeUpdate;

        /// <summary>
        /// Set by CheckRalbeVexVersion when a nonzero stored SDK version differs from the current
        /// one.
        /// </summary>
        private static bool ayIsJustUpdated;
        private static int ayVersionBeforeUpdate;

        private static string timeSessionStart = null;

        /// <summary>
        /// CheckRalbeVexVersion runs before the subsystems, and AY_Api.Init registers DoResponse
        /// before ApplicationStart schedules the first base request. The final Save flushes the
        /// "sys" values written during startup.
        /// </summary>
        public static void Init()
        {
            if (GetDebug())
                DoDebug(true);

            CheckRalbeVexVersion();
            AY_IAPMgr.Init();
            AY_Api.Init(DoResponse);
            AY_AdsUtils.Init();
            AY_WebView.Init();
            AY_Notification.Init();
            ApplicationStart();
            AY_Helper.AddOnSystem(logTag, onSystemCall);
            AY_ItemMgr.Init();
            AY_Data.Save("sys");
        }

        /// <summary>
        /// Stores the flag and toggles the FPS display; any positive value enables it.
        /// </summary>
        public static void SetDebug(int debug)
        {
            AY_Data.SetInt("sys", "debug_log_enable", debug, true);
            DoDebug(debug > 0 ? true : false);
        }

        /// <summary>
        /// Loads the prefab from Resources, instantiates it and moves it to the end of the sibling
        /// order.
        /// </summary>
        private static void AddAYCanvas()
        {
            GameObject ayCanvasPrefab = Resources.Load<GameObject>("AYPrefabs/AY_Canvas");
            ayCanvas = ((GameObject)GameObject.Instantiate(ayCanvasPrefab)).GetComponent<Canvas>();
            ayCanvas.name = "AY_Canvas";
            ayCanvas.transform.SetAsLastSibling();
        }

        public static Canvas GetAYCanvas()
        {
            // A Unity object also compares equal to null after it is destroyed, so a destroyed
            // canvas is recreated here.
            if (ayCanvas == null)
            {
                AddAYCanvas();
            }

            return ayCanvas;
        }

        private static void DoDebug(bool isDebugOn)
        {
            AY_FPSInfo.ShowFPS(isDebugOn);

        }

        public static bool GetDebug()
        {
            return AY_Data.GetInt("sys", "debug_log_enable") > 0 ? true : false;
        }

        public static bool IsJustUpdated()
        {
            return isJustUpdated;
        }

        public static int GetVersionBeforeUpdate()
        {
            return versionBeforeUpdate;
        }

        /// <summary>
        /// Splits the comma-separated history that CheckVersion maintains; an empty stored string
        /// yields one empty element.
        /// </summary>
        public static string[] GetHistoryVersions()
        {
            string history = AY_Data.GetString("sys", "history_version");
            string[] versions = history.Split(new char[] { ',' });
            return versions;
        }

        public static bool IsAYJustUpdated()
        {
            return ayIsJustUpdated;
        }

        public static int GetAYVersionBeforeUpdate()
        {
            return ayVersionBeforeUpdate;
        }

        public static void SendSupportMail()
        {
            string subject = string.Format("{0} - Support EN", AY_Data.GetString("appcfg", "target_display_name"));
            string body = string.Format("\n\n\n\n\n\n******************************\nPlease write in English.\nVersion: {0}\nDevice: {1}\nOperating System: {2}\n******************************", AY_Data.GetString("appcfg", "ver_string"), SystemInfo.deviceModel, SystemInfo.operatingSystem);
            string email = AY_Data.GetString("appparams", "support_mail");
            if (string.IsNullOrEmpty(email))
                email = "support@gamestudio.example";

            // EscapeURL encodes spaces as '+', which are replaced with %20 so mail clients show
            // spaces in the subject and body.
            string mail = string.Format("mailto:{0}?subject={1}&body={2}", email, WWW.EscapeURL(subject).Replace("+", "%20"), WWW.EscapeURL(body).Replace("+", "%20"));
            Application.OpenURL(mail);
        }

        public static void RateApp()
        {
            // Waits 0.3 s of real time, unaffected by time scale, before opening the store link.
            AY_Helper.PerformWithDelayRealtime(0.3f, () =>
            {
                string rateLink = GetRateLink();
                Application.OpenURL(rateLink);
            });
        }

        public static string GetRateLink()
        {
            // This default link built from the app id is returned for any target type other than
            // 1, 2 or 3; case 1 adds a review action, and cases 2 and 3 build store pages from the
            // package id.
            string rateLink = "itms-apps://itunes.apple.com/app/id" + AY_Data.GetString("appcfg", "target_app_id");
            switch (AY_Utils.GetTargetType())
            {
                case 1:
                    rateLink = string.Format("itms-apps://itunes.apple.com/app/id{0}?action=write-review", AY_Data.GetString("appcfg", "target_app_id"));
                    break;
                case 2:
                    rateLink = string.Format("https://play.google.com/store/apps/details?id={0}", AY_Data.GetString("appcfg", "target_package_id"));
                    break;
                case 3:
                    rateLink = string.Format("http://www.amazon.com/gp/mas/dl/android?p={0}", AY_Data.GetString("appcfg", "target_package_id"));
                    break;
            }
            return rateLink;
        }

        public static bool MoveTaskToBack()
        {
            return AY_Android.MoveTaskToBack();
        }

        /// <summary>
        /// Handles the first matching case in order: the web view is hidden, a screen interstitial
        /// is hidden, or an interstitial for "c" only marks the press as handled. It returns false
        /// when nothing consumed the back press.
        /// </summary>
        public static bool OnAndroidBack()
        {
            bool isProcessed = false;
            if (AY_WebView.IsWebViewShown())
            {
                AY_WebView.HideSupport();
                isProcessed = true;
            }
            else if (AY_ScreenAds.IsInterstitialShowed())
            {
                AY_ScreenAds.HideInterstitial();
                isProcessed = true;
            }
            else if (AY_AdsMgr.IsInterstitialShow("c"))
            {
                isProcessed = true;
            }

            return isProcessed;
        }

        public static void GetKeyboardHeight(Action<float> callback, float detectDuration)
        {
            AY_Helper.GetInstance().StartCoroutine(GetKeyboardHeightEnumerator(callback, detectDuration));
        }

        /// <summary>
        /// Checks every frame for detectDuration seconds of unscaled time and calls back only when
        /// the height grows, so the values reported only increase. On Android 170 is added to the
        /// raw height. The result is scaled to canvas units: 600 px on a 1920 px screen with a
        /// canvas root 1280 tall gives 600/1920*1280 = 400.
        /// </summary>
        private static IEnumerator GetKeyboardHeightEnumerator(Action<float> callback, float detectDuration)
        {
            float keyboardHeight = 0.0f;
            float progress = 0.0f;
            float lastKeyboardHeight = 0.0f;

            while (progress < detectDuration)
            {
                keyboardHeight = GetKeyboardHeight();
                progress += Time.unscaledDeltaTime;
                if (keyboardHeight > lastKeyboardHeight)
                {
                    lastKeyboardHeight = keyboardHeight;
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        lastKeyboardHeight += 170f;
                    }
                    float scaledKeyboardHeight = lastKeyboardHeight / Screen.height * AY_Utils.GetCanvasRoot().GetComponent<RectTransform>().sizeDelta.y;
                    if (callback != null)
                    {
                        callback(scaledKeyboardHeight);
                    }
                }


                yield return null;
            }
        }

        /// <summary>
        /// Off Android it reads TouchScreenKeyboard.area. On Android it subtracts the height of the
        /// view's visible display frame from the screen height, and the using blocks release each
        /// Java reference.
        /// </summary>
        private static float GetKeyboardHeight()
        {
            float keyboardHeight = 0;

            if (Application.platform != RuntimePlatform.Android)
            {
                keyboardHeight = TouchScreenKeyboard.area.height;
                return keyboardHeight;
            }

            using (AndroidJavaClass unityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityClass.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject player = activity.Get<AndroidJavaObject>("mUnityPlayer"))
                using (AndroidJavaObject view = player.Call<AndroidJavaObject>("getView"))
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
                {
                    view.Call("getWindowVisibleDisplayFrame", rect);
                    keyboardHeight = Screen.height - rect.Call<int>("height");
                }
            }
            return keyboardHeight;
        }


        /// <summary>
        /// An update is flagged only if the app ran before, shown by a start time or a nonzero
        /// stored version, so a fresh install is not counted. ApplicationStart runs this before
        /// writing appstarttime.
        /// </summary>
        private static void CheckVersion()
        {
            int versionCode = AY_Data.GetInt("appcfg", "ver");
            int curVersionCode = AY_Data.GetInt("sys", "cur_ver");
            AY_DebugForAY.Log(logTag, string.Format("CheckVersion appcfg_ver: {0} cur_ver: {1}", versionCode, curVersionCode));
            if (versionCode != curVersionCode)
            {
                if (!string.IsNullOrEmpty(AY_Data.GetString("sys", "appstarttime")) || curVersionCode != 0)
                {
                    isJustUpdated = true;
                    versionBeforeUpdate = curVersionCode;
                    AY_BaseGameApp.OnVersionUpdateInter();
                }
                AY_Data.SetInt("sys", "cur_ver", versionCode, false);

                string history = AY_Data.GetString("sys", "history_version");
                if (string.IsNullOrEmpty(history))
                {
                    history = versionCode.ToString();
                }
                else
                {
                    // Appends the new code, e.g. "5,6" becomes "5,6,7".
                    history = string.Format(history + ",{0}", versionCode.ToString());
                }
                AY_Data.SetString("sys", "history_version", history, false);

            }
        }

        private static void CheckRalbeVexVersion()
        {
            // A stored value of 0 means no earlier run, so it is not treated as an update.
            int ayVersionCode = 100;
            int curVersionCode = AY_Data.GetInt("sys", "ay_cur_ver");
            AY_DebugForAY.Log(logTag, string.Format("CheckRalbeVexVersion ayVer: {0} cur_ver: {1}", ayVersionCode, curVersionCode));
            if (curVersionCode != 0 && ayVersionCode != curVersionCode)
            {
                ayIsJustUpdated = true;
                ayVersionBeforeUpdate = curVersionCode;
            }
            AY_Data.SetInt("sys", "ay_cur_ver", ayVersionCode, false);
        }

        /// <summary>
        /// Returns early on an empty or unparsable response. "aids" is stored, and params are saved
        /// unless they contain "nc". An update prompt is shown only when there is no "action" key.
        /// </summary>
        private static void DoResponse(string jsonResult)
        {
            AY_DebugForAY.Log(logTag, "AY_RalbeVex DoResponse\n" + jsonResult);
            SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(jsonResult);
            if (node == null || node.Count == 0)
                return;

            if (node["aids"] != null)
            {
                AY_Data.SetString("sys", "aids", node["aids"].Value, true);
            }

            if (node["params"] != null && node["params"]["nc"] == null)
            {
                AY_DebugForAY.Log(logTag, "set params...\n" + node["params"].ToString());
                if (node["params"]["timestamp"] != null)
                {
                    // Copies the timestamp under a key that includes the current version, so
                    // GetBaseParam sends it as "ai" only while this version is installed.
                    node["params"]["timestamp_" + AY_Data.GetString("appcfg", "ver")] = node["params"]["timestamp"].Value;
                }

                AY_Data.SetJsonNode("appparams", node["params"], true);
            }

            if (node["action"] == null)
            {
                AY_UpdateApp.ShowUpdate(node["update"]);
            }
        }

        /// <summary>
        /// On pause it saves the play seconds and suspend time and flushes. On resume it starts a
        /// new session only if no pause was recorded in this process or more than 120 s passed; 90
        /// s away keeps the session and 3 minutes starts a new one.
        /// </summary>
        private static void onSystemCall(bool pauseStatus)
        {
            if (pauseStatus)
            {
                timeSuspend = DateTime.UtcNow.ToString();
                int playSeconds = AY_Utils.GetPlaySeconds();
                AY_Data.SetInt("sys", "playseconds", playSeconds, false);
                AY_Data.SetString("sys", "time_suspend", timeSuspend, false);
                AY_Data.Save("sys");
                AY_DebugForAY.Log(logTag, "AY_RalbeVex applicationSuspend end");
            }
            else
            {
                timeSessionStart = DateTime.UtcNow.ToString();
                AY_Data.SetString("sys", "time_session_start", timeSessionStart, false);
                if (timeSuspend == null || (DateTime.UtcNow - DateTime.Parse(timeSuspend)).TotalSeconds > 120d)
                {
                    AY_DebugForAY.Log(logTag, "AY_RalbeVex applicationResume time\n" + timeSuspend);
                    DoSessionStart();
                }
                AY_Data.Save("sys");
            }

        }

        /// <summary>
        /// Checks the version before recording the session start, so a first launch still sees an
        /// empty appstarttime; appstarttime is written only once.
        /// </summary>
        private static void ApplicationStart()
        {
            CheckVersion();
            ReportConversion();
            timeSessionStart = DateTime.UtcNow.ToString();
            AY_Data.SetString("sys", "time_session_start", timeSessionStart, false);
            DoSessionStart();
            if (string.IsNullOrEmpty(AY_Data.GetString("sys", "appstarttime")))
            {
                AY_Data.SetString("sys", "appstarttime", timeSessionStart, false);
            }
        }

        /// <summary>
        /// Increments open_times, keeps last_open_date as the UTC date in yyyyMMdd form, and
        /// schedules the AY_Api base request 2 s later.
        /// </summary>
        private static void DoSessionStart()
        {
            int times = AY_Data.GetInt("sys", "open_times");
            AY_Data.SetInt("sys", "open_times", times + 1, false);
            timeSessionStart = DateTime.UtcNow.ToString();
            string lastPlay = AY_Data.GetString("sys", "last_open_date");
            string curDate = DateTime.UtcNow.ToString("yyyyMMdd");
            if (string.IsNullOrEmpty(lastPlay))
            {
                lastPlay = curDate;
                AY_Data.SetString("sys", "last_open_date", curDate, false);
            }
            if (lastPlay != curDate)
            {
                AY_Data.SetString("sys", "last_open_date", curDate, false);
            }
            AY_Api.RequestDelaySend(2f);
        }

        private static void ReportConversion()
        {
            string atid = AY_Data.GetString("appparams", "at_id");
            string atlabel = AY_Data.GetString("appparams", "at_label");
        }
    }
}
