/*
 * Static helpers that report device, store, locale and time facts. They also build and open a
 * tracking link for an ad tap, hash strings, read HTTP status codes, parse JSON without throwing,
 * and pass native dialog, toast and clipboard calls to AY_Android. Device ids and the root canvas
 * are looked up once and kept in static fields; an empty lookup is not kept and is tried again.
 * Play time and the second device id persist in AY_Data under the "sys" section. Time values are
 * whole seconds counted from 1970-01-01, with the given DateTime read as UTC.
 */
using RalbeVex.Private;
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace RalbeVex.Public
{
    public class AY_Utils
    {
        private const string logTag = "utils";
        /// <summary>
        /// Interval lengths in seconds, e.g. 900 = 15 × 60 and 604800 = 7 × 86400.
        /// </summary>
        public const int INTERVAL_FIFTEEN_MINUTES = 900;
        public const int INTERVAL_HALF_HOUR = 1800;
        public const int INTERVAL_HOUR = 3600;
        public const int INTERVAL_HALF_DAY = 43200;
        public const int INTERVAL_DAY = 86400;
        public const int INTERVAL_WEEK = 604800;

        /// <summary>
        /// Store codes; GetStoreTarget turns a code into a store name by indexing its array at code
        /// - 1.
        /// </summary>
        public const int TARGET_IOS = 1;
        public const int TARGET_GOOGLE = 2;
        public const int TARGET_AMAZON = 3;
        public const int TARGET_TYPE_IOS = TARGET_IOS, TARGET_TYPE_ANDROID_GOOGLE = TARGET_GOOGLE, TARGET_TYPE_ANDROID_AMAZON = TARGET_AMAZON;

        private static string deviceId;

        private static string deviceUuid;

        private static string internalStoragePath;

        private static Canvas canvasRoot;

        public static bool isEditor()
        {
            return false;
        }

        public static Canvas GetCanvasRoot()
        {
            if (canvasRoot == null)
            {
                FindCanvasRoot();
            }
            return canvasRoot;
        }

        /// <summary>
        /// Prefers a canvas named RootCanvas or UpperCanvas, taking the first match in
        /// FindObjectsOfType order, which lists only active objects; otherwise it takes the first
        /// canvas found. With no canvas at all the field stays null, so the next GetCanvasRoot call
        /// searches again.
        /// </summary>
        private static void FindCanvasRoot()
        {
            Canvas[] canvases = UnityEngine.Object.FindObjectsOfType<Canvas>();
            List<string> rootNames = new List<string>(new string[2] { "RootCanvas", "UpperCanvas" });
            foreach (Canvas canvas in canvases)
            {
                if (rootNames.Contains(canvas.name))
                {
                    canvasRoot = canvas;
                    return;
                }
            }
            if (canvasRoot == null && canvases.Length > 0)
            {
                canvasRoot = canvases[0];
            }
        }

        /// <summary>
        /// Traced through GetTargetType: setting 1 gives code 2 and "google", setting 2 gives code
        /// 3 and "amazon", and any other setting gives code 2 and "google".
        /// </summary>
        public static string GetStoreTarget()
        {
            string[] stores = new string[4] { "apple", "google", "amazon", "facebook" };
            string result = "apple";
            if (GetTargetType() <= stores.Length)
            {
                result = stores[GetTargetType() - 1];
            }
            return result;
        }

        /// <summary>
        /// Adds one to the RalbeVexSettings value, so 1 maps to TARGET_GOOGLE and 2 to
        /// TARGET_AMAZON; every other value, including 0, falls back to TARGET_GOOGLE.
        /// </summary>
        public static int GetTargetType()
        {
            int result = TARGET_GOOGLE;
            int targetType = RalbeVexSettings.GetTargetType();
            if (targetType == 1 || targetType == 2)
            {
                result = targetType + 1;
            }
            return result;
        }


        /// <summary>
        /// Path.Combine returns fileName unchanged when it is an absolute path, so dir applies only
        /// to relative names.
        /// </summary>
        public static string PathForFileSafe(string fileName, string dir)
        {
            return Path.Combine(dir, fileName);
        }


        /// <summary>
        /// A side longer than 5 inches (pixels divided by dpi) counts as a tablet. Example:
        /// 1080×1920 at 480 dpi is 2.25 by 4 inches, so "mobile"; 1536×2048 at 264 dpi is about 5.8
        /// by 7.8, so "tablet". When dpi reports 0 the float division gives infinity, which also
        /// yields "tablet".
        /// </summary>
        public static string GetDevice()
        {
            string result = string.Empty;
            if (Screen.width / Screen.dpi > 5f || Screen.height / Screen.dpi > 5f)
            {
                result = "tablet";
            }
            else
            {
                result = "mobile";
            }
            return result;
        }

        /// <summary>
        /// Keeps the first non-empty id from AY_Android; an empty or null answer is returned as is
        /// and requested again on the next call.
        /// </summary>
        public static string GetDeviceId()
        {
            if (!string.IsNullOrEmpty(deviceId))
            {
                return deviceId;
            }
            deviceId = AY_Android.GetDeviceId();
            return deviceId;
        }

        public static string GetDeviceUuid()
        {
            if (!string.IsNullOrEmpty(deviceUuid))
            {
                return deviceUuid;
            }
            deviceUuid = AY_Android.GetDeviceUuid();
            return deviceUuid;
        }

        /// <summary>
        /// On first use, stores the AY_Android uuid under "sys"/"did2", or a new random Guid when
        /// that uuid is empty. Every later call reads the stored value back, so the id stays the
        /// same across sessions.
        /// </summary>
        public static string GetDeviceId2()
        {
            if (string.IsNullOrEmpty(AY_Data.GetString("sys", "did2", string.Empty)))
            {
                string uuid = AY_Android.GetDeviceUuid();
                if (string.IsNullOrEmpty(uuid))
                {
                    uuid = Guid.NewGuid().ToString();
                }
                AY_Data.SetString("sys", "did2", uuid, true);
            }
            return AY_Data.GetString("sys", "did2", string.Empty);
        }

        /// <summary>
        /// Uses the first two letters of the SystemLanguage enum name, not an ISO code: English
        /// gives "En", Japanese "Ja", Unknown "Un".
        /// </summary>
        public static string GetLanguage()
        {
            return Application.systemLanguage.ToString().Substring(0, 2);
        }

        public static int GetDeviceType()
        {
            string device = GetDevice();
            int result = 0;
            if (device == "tablet")
            {
                result = 2;
            }
            else if (device == "mobile")
            {
                result = 1;
            }
            else if (device == "web")
            {
                result = 3;
            }
            return result;
        }

        /// <summary>
        /// 1 when the screen is taller than wide, 2 otherwise, so a square screen counts as 2.
        /// </summary>
        public static int GetOrientationType()
        {
            if (Screen.width < Screen.height)
            {
                return 1;
            }
            return 2;
        }


        /// <summary>
        /// Adds the stored "playseconds" total to the time since the "time_session_start" stamp,
        /// when one exists. Example: 600 stored and a stamp 90.4 seconds old gives 690, as the cast
        /// drops the fraction. A stamp DateTime.Parse cannot read throws FormatException.
        /// </summary>
        public static int GetPlaySeconds()
        {
            int seconds = AY_Data.GetInt("sys", "playseconds", 0);
            string sessionStart = AY_Data.GetString("sys", "time_session_start", string.Empty);
            if (!string.IsNullOrEmpty(sessionStart))
            {
                seconds = (int)(DateTime.UtcNow - DateTime.Parse(sessionStart)).TotalSeconds + seconds;
            }
            return seconds;
        }

        /// <summary>
        /// Gets the UTC instant of local midnight by subtracting the local time of day from UtcNow.
        /// Example: at 09:30 local in a UTC+9 zone, UtcNow is 00:30, and 00:30 minus 9:30 is 15:00
        /// UTC on the previous day, which is local midnight.
        /// </summary>
        public static int GetTodayFirstUtcSec()
        {
            DateTime now = DateTime.Now;
            DateTime dateTime = DateTime.Now.Date;
            TimeSpan t = now - dateTime;
            DateTime dateTime2 = DateTime.UtcNow - t;
            return GetUtcDtSec(dateTime2);
        }

        public static int GetUtcDtSec()
        {
            DateTime utcNow = DateTime.UtcNow;
            return GetUtcDtSec(utcNow);
        }

        /// <summary>
        /// The parsed epoch has unspecified Kind, and subtraction ignores Kind, so callers must
        /// pass UTC clock time; a local value is counted as if it were UTC. The cast truncates
        /// fractional seconds.
        /// </summary>
        public static int GetUtcDtSec(DateTime dateTime)
        {
            DateTime t = DateTime.Parse("1970-01-01");
            return (int)(dateTime - t).TotalSeconds;
        }

        /// <summary>
        /// Inverse of GetUtcDtSec: 86400 gives 1970-01-02 00:00, with unspecified Kind but UTC
        /// clock time.
        /// </summary>
        public static DateTime GetReadableTime(int unixEpochTime)
        {
            return DateTime.Parse("1970-01-01").AddSeconds(unixEpochTime);
        }

        public static long GetElapsedRealtime()
        {
            return AY_Android.GetElapsedRealtime();
        }

        public static string GetCountryCode()
        {
            string result = AY_Android.GetCountryCode();
            return result;
        }

        /// <summary>
        /// Does nothing unless data holds "adid", "aid" and "ad_method". Otherwise it puts device
        /// id, ad id, target code, model, device type, the stored "appcfg" aid and the caller's aid
        /// and method under short query keys, then opens the link with Application.OpenURL.
        /// </summary>
        public static void OpenAdUrl(Dictionary<string, string> data)
        {
            if (!data.ContainsKey("adid") || !data.ContainsKey("aid") || !data.ContainsKey("ad_method"))
            {
                return;
            }
            AY_DebugForAY.Log(logTag, "OpenAdUrl");
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            dictionary.Add("d", GetDeviceId());
            dictionary.Add("ad", data["adid"]);
            dictionary.Add("t", GetTargetType().ToString());
            dictionary.Add("m", SystemInfo.deviceModel);
            dictionary.Add("dv", GetDeviceType().ToString());
            dictionary.Add("fa", AY_Data.GetString("appcfg", "aid", string.Empty));
            dictionary.Add("ta", data["aid"]);
            dictionary.Add("am", data["ad_method"]);
            string url = "https://links.example/l/?" + ArrayToUrlValuePair(dictionary);
            AY_DebugForAY.Log(logTag, "OpenAdUrl\n" + url);
            Application.OpenURL(url);
        }

        public static string ArrayToUrlValuePair(Dictionary<string, string> paramsDic)
        {
            string text = string.Empty;
            foreach (KeyValuePair<string, string> item in paramsDic)
            {
                if (text != string.Empty)
                {
                    text += "&";
                }
                text += WWW.EscapeURL(item.Key);
                text += "=";
                text += WWW.EscapeURL(item.Value);
            }
            return text;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes the digest as 32 lowercase hex characters. PadLeft(2)
        /// keeps each byte's leading zero, so 0x0A becomes "0a", not "a".
        /// </summary>
        public static string Md5Sum(string strToEncrypt)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            byte[] bytes = encoding.GetBytes(strToEncrypt);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(bytes);
            string hex = string.Empty;
            for (int i = 0; i < hash.Length; i++)
            {
                hex += Convert.ToString(hash[i], 16).PadLeft(2, '0');
            }
            return hex.PadLeft(32, '0');
        }

        /// <summary>
        /// Reads the code from the STATUS line: "HTTP/1.1 200 OK" splits into three parts and gives
        /// 200. Returns -1 when the headers, the STATUS entry or three parts are missing. When the
        /// second part is not a number, TryParse sets result to 0, so 0 is returned.
        /// </summary>
        public static int GetResponseCode(WWW www)
        {
            int result = -1;
            if (www.responseHeaders == null)
            {
                AY_DebugForAY.LogError(logTag, "no response headers.");
                return result;
            }
            if (!www.responseHeaders.ContainsKey("STATUS"))
            {
                AY_DebugForAY.LogError(logTag, "response headers has no STATUS.");
                return result;
            }
            string status = www.responseHeaders["STATUS"];
            string[] parts = status.Split(' ');
            if (parts.Length < 3)
            {
                AY_DebugForAY.LogError(logTag, "invalid response status: " + status);
                return result;
            }
            if (!int.TryParse(parts[1], out result))
            {
                AY_DebugForAY.LogError(logTag, "invalid response code: " + parts[1]);
            }
            return result;
        }

        /// <summary>
        /// A parse exception or null result becomes an empty object node when safely is true, or
        /// null when it is false. Valid array text is still returned as an array; only the fallback
        /// differs from GetJsonArray.
        /// </summary>
        public static JSONNode GetJsonMap(string jsonData, bool safely = true)
        {
            JSONNode jSONNode = null;
            try
            {
                jSONNode = JSONNode.Parse(jsonData, true);
            }
            catch
            {
                jSONNode = null;
            }
            if (jSONNode == null && safely)
            {
                jSONNode = JSONNode.Parse("{}", true);
            }
            return jSONNode;
        }

        /// <summary>
        /// Same as GetJsonMap except that the safe fallback is an empty array node.
        /// </summary>
        public static JSONNode GetJsonArray(string jsonData, bool safely = true)
        {
            JSONNode jSONNode = null;
            try
            {
                jSONNode = JSONNode.Parse(jsonData, true);
            }
            catch
            {
                jSONNode = null;
            }
            if (jSONNode == null && safely)
            {
                jSONNode = JSONNode.Parse("[]", true);
            }
            return jSONNode;
        }

        public static void OpenAlertDialog(string title, string message, string okLabel, string cancelLabel, string neutralLabel, Action actionOK, Action actionCancel, Action actionNeutral)
        {
            AY_Android.OpenAlertDialog(title, message, okLabel, cancelLabel, neutralLabel, actionOK, actionCancel, actionNeutral);
        }

        public static void OpenAlertDialog(string title, string message, string okLabel, string cancelLabel, Action actionOK, Action actionCancel)
        {
            AY_Android.OpenAlertDialog(title, message, okLabel, cancelLabel, actionOK, actionCancel);
        }

        public static void OpenAlertDialog(string title, string message, string cancelLabel, Action actionCancel = null)
        {
            AY_Android.OpenAlertDialog(title, message, cancelLabel, actionCancel);
        }

        /// <summary>
        /// The NoBlod overloads call the same AY_Android methods as OpenAlertDialog, so both names
        /// behave alike here.
        /// </summary>
        public static void OpenAlertDialogNoBlod(string title, string message, string okLabel, string cancelLabel, string neutralLabel, Action actionOK, Action actionCancel, Action actionNeutral)
        {
            AY_Android.OpenAlertDialog(title, message, okLabel, cancelLabel, neutralLabel, actionOK, actionCancel, actionNeutral);
        }

        public static void OpenAlertDialogNoBlod(string title, string message, string okLabel, string cancelLabel, Action actionOK, Action actionCancel)
        {
            AY_Android.OpenAlertDialog(title, message, okLabel, cancelLabel, actionOK, actionCancel);
        }

        public static void OpenAlertDialogNoBlod(string title, string message, string cancelLabel, Action actionCancel)
        {
            AY_Android.OpenAlertDialog(title, message, cancelLabel, actionCancel);
        }

        public static void ShowToastText(string message)
        {
            AY_Android.ShowToastText(message);
        }

        public static void CopyToClipboard(string message)
        {
            AY_Android.CopyToClipboard(message);
        }
    }

}
