/*
 * Wraps Android Java APIs, reached through Unity's AndroidJavaClass and AndroidJavaObject bridge,
 * behind static methods for dialogs, toasts, sounds, mail, device info, storage paths and
 * clipboard. The methods branch on whether the app runs in the macOS or Windows editor. Outside
 * those editors they call Java. Inside them they return a placeholder such as -1, 0, "SIMULATOR"
 * or persistentDataPath, route dialogs to AY_OnGUI, or do nothing. The static constructor caches
 * the Unity player's current activity, which many calls use as context or target. Dialogs register
 * a callback with AY_DialogHelper under the id the Java side returns, and loaded sounds are cached
 * by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    public class AY_Android
    {
        /// <summary>
        /// Filled by the static constructor and refilled only by GetCurrentActivity when null; the
        /// other methods read the field directly, so they depend on it having been set before they
        /// run.
        /// </summary>
        private static AndroidJavaObject currentActivity;

        /// <summary>
        /// Runs once before the first use of any static member; in the two editors no UnityPlayer
        /// Java class exists, so currentActivity stays null there.
        /// </summary>
        static AY_Android()
        {
            // Only the macOS and Windows editors count as non-device here; every other platform
            // goes down the Java path.
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"); 
            }     
        }

        public static AndroidJavaObject GetCurrentActivity()
        {
            // Retries the lookup when the cached activity is still null, so a caller outside the
            // editors gets a fresh reference rather than a stored null.
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor && currentActivity == null)
            {
                AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"); 
            }
            return currentActivity;
        }

        public static bool MoveTaskToBack()
        {
            if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                // Passes true to moveTaskToBack and returns the Java result; the editor path
                // returns false because there is no task to move.
                return currentActivity.Call<bool>("moveTaskToBack", true);
            }
            return false;
        }

        static string AdSizeClassName = "com.google.android.gms.ads.AdSize";

        /// <summary>
        /// Asks the SMART_BANNER AdSize for its height in pixels against the current activity; -1
        /// marks the editor case, where no measurement exists.
        /// </summary>
        public static int GetSmartBannerHeightPixel()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaObject adSize = new AndroidJavaClass(AdSizeClassName).GetStatic<AndroidJavaObject>("SMART_BANNER");
                return adSize.Call<int>("getHeightInPixels", currentActivity);
            }
            return -1;
        }

        static string nativeDialogClassName = "com.unity.nativedialog.NativeDialog";
        /// <summary>
        /// Created on first use by any dialog or toast method and then shared by all of them.
        /// </summary>
        static AndroidJavaClass nativeDialogClass;

        //
        // Dialog with 3 buttons
        //
        public static void OpenAlertDialog(string title, string message, 
            string okLabel, string cancelLabel, string neutralLabel, 
            Action actionOK = null, Action actionCancel = null, Action actionNeutral= null) 
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                if (nativeDialogClass == null) {
                    nativeDialogClass = new AndroidJavaClass(nativeDialogClassName);
                }
                // The Java side shows the dialog, reports presses to
                // AY_DialogHelper.unityReceiver, and returns an int id; the id is turned into a
                // string so it can serve as the key for the matching callback.
                int actionId = nativeDialogClass.CallStatic<int>("OpenAlertDialog",
                    title, message, okLabel, cancelLabel, neutralLabel, AY_DialogHelper.unityReceiver);
                // The callback maps the reported status code to one of the three actions; an
                // unknown code runs nothing, and a null action is skipped.
                AY_DialogHelper.AddAction(actionId.ToString(), (statusCode) => {
                    if(statusCode == AY_DialogHelper.ACTION_CANCEL) {
                        if(actionCancel!=null) actionCancel();
                    } else if(statusCode == AY_DialogHelper.ACTION_OK) {
                        if(actionOK!=null) actionOK();
                    } else if(statusCode == AY_DialogHelper.ACTION_NEUTRAL) {
                        if(actionNeutral!=null) actionNeutral();
                    }   
                });
            } else {
                AY_OnGUI.OpenAlertDialog(title, message, okLabel, cancelLabel, neutralLabel, actionOK, actionCancel, actionNeutral);
            }
        }

        //
        // Dialog with 2 buttons
        //
        public static void OpenAlertDialog(string title, string message, 
            string okLabel, string cancelLabel,
            Action actionOK, Action actionCancel) 
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                if (nativeDialogClass == null) {
                    nativeDialogClass = new AndroidJavaClass(nativeDialogClassName);
                }
                int actionId = nativeDialogClass.CallStatic<int>("OpenAlertDialog",
                    title, message, okLabel, cancelLabel, AY_DialogHelper.unityReceiver);
                // Only cancel and OK are mapped here; any other status code is ignored.
                AY_DialogHelper.AddAction(actionId.ToString(), (statusCode) => {
                    if(statusCode == AY_DialogHelper.ACTION_CANCEL) {
                        if(actionCancel!=null) actionCancel();
                    } else if(statusCode == AY_DialogHelper.ACTION_OK) {
                        if(actionOK!=null) actionOK();   
                    }
                });
            } else {
                AY_OnGUI.OpenAlertDialog(title, message, okLabel, cancelLabel, actionOK, actionCancel);
            }
        }

        //
        // Dialog with 1 buttons
        //
        public static void OpenAlertDialog(string title, string message, 
            string cancelLabel,
            Action actionCancel) 
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                if (nativeDialogClass == null) {
                    nativeDialogClass = new AndroidJavaClass(nativeDialogClassName);
                }
                int actionId = nativeDialogClass.CallStatic<int>("OpenAlertDialog",
                    title, message, cancelLabel, AY_DialogHelper.unityReceiver);
                // The status code is not checked, so any report for this dialog runs actionCancel,
                // its only action.
                AY_DialogHelper.AddAction(actionId.ToString(), (statusCode) => {
                    if(actionCancel!=null) actionCancel();
                });
            } else {
                AY_OnGUI.OpenAlertDialog(title, message, cancelLabel, actionCancel);
            }
        }

        public static void ShowToastText(string message) 
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {	
                if (nativeDialogClass == null) {
                    nativeDialogClass = new AndroidJavaClass(nativeDialogClassName);
                }
                // The toast has no editor fallback, so in the editor nothing is shown.
                nativeDialogClass.CallStatic("ShowToastText", message);
            }
        }

        static string nativeAudioClassName = "com.histudiogames.nativeaudio.NativeAudio";
        static AndroidJavaObject nativeAudioObject = null;
        /// <summary>
        /// Maps a sound name to the id the Java loader returned; only loads that did not return -1
        /// are stored, so a failed name is loaded again on the next PlaySound call.
        /// </summary>
        static Dictionary<string, int> soundsDic = new Dictionary<string, int>();

        public static void PlaySound(string soundName)
        {
            // Creates the native audio object on first use with the cached activity; in the editor
            // it stays null and the method only logs.
            if (nativeAudioObject == null) {
                if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
                    nativeAudioObject = new AndroidJavaObject(nativeAudioClassName, currentActivity);
                } else {
                    Debug.Log("PlaySound would not play sound in editor");
                }
            }
            if (nativeAudioObject != null) 
            {
                // For example, the first PlaySound("click") loads "Resources/click.mp3", stores
                // its id and plays it; later calls with "click" skip loading and play the stored
                // id.
                if (!soundsDic.ContainsKey(soundName)) 
                {
                    int soundId = LoadSound(soundName);
                    if (soundId!=-1) {
                        soundsDic.Add(soundName, soundId);
                    }
                } 
                if (soundsDic.ContainsKey(soundName)) 
                {
                    // Using PlaySoundWithoutRepeat does not work in Unity
                    nativeAudioObject.Call("PlaySound", soundsDic[soundName]);
                }
            }   	
        }

        /// <summary>
        /// Returns the Java sound id, or -1 when no audio object could be made, which PlaySound
        /// treats as a failed load.
        /// </summary>
        private static int LoadSound(string soundName)
        {
            if (nativeAudioObject == null) {
                if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
                    nativeAudioObject = new AndroidJavaObject(nativeAudioClassName, currentActivity);
                } else {
                    Debug.Log("LoadSound would not load sound in editor");
                }
            }
            if (nativeAudioObject != null)
            {
                string soundPathFormat = "Resources/{0}.mp3"; // copy mp3 sound specified in unity to android project in folder "app/src/main/assets"
                // With soundName "hit" the path passed to Java is "Resources/hit.mp3".
                return nativeAudioObject.Call<int>("LoadSound", string.Format(soundPathFormat, soundName));
            }
            return -1;
        }

        /// <summary>
        /// Builds an ACTION_SEND intent typed message/rfc822 and opens it through a chooser; in the
        /// editor it does nothing.
        /// </summary>
        public static void NativeMail(string[] to, string subject, string body)
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
                intentObject.Call<AndroidJavaObject>("setType", "message/rfc822");
                // Recipients, subject and body are added only when present, so a null or empty
                // argument leaves that extra off the intent.
                if (to != null && to.Length >= 1)
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_EMAIL"), to);
                }
                if (!String.IsNullOrEmpty(subject))
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);
                }
                if (!String.IsNullOrEmpty(body))
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
                }

                //With toast text "NO email available" appeared using Chooser option
                AndroidJavaObject intentChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Send Mail");
                // Starts the chooser from the cached activity, whose title is "Send Mail".
                currentActivity.Call("startActivity", intentChooser);
            }
        }

        public static string GetCountryCode()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                // The slash form of the class name is accepted by the bridge just like the dotted
                // form.
                AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
                AndroidJavaObject defaultLocale = localeClass.CallStatic<AndroidJavaObject>("getDefault");
                // Locale.getCountry returns the default locale's region code, which is an empty
                // string when the locale has no country.
                string country = defaultLocale.Call<string>("getCountry");
                return country;
            }
            else
            {
                // The editor path returns a fixed label, not a real country code.
                string country = "Simulate US"; 
                return country;
            }
        }

        static string nativeInfoClassName = "com.unity.nativeinfo.NativeInfo";

        /// <summary>
        /// Any null or empty result, including every editor call, becomes "UnKnown", so callers
        /// always get a non-empty string.
        /// </summary>
        public static string GetDeviceId()
        {
            string deviceId = string.Empty;
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass nativeInfoClass = new AndroidJavaClass(nativeInfoClassName);
                deviceId = nativeInfoClass.CallStatic<string>("GetAndroidID");	
            }
            if (string.IsNullOrEmpty(deviceId)) {
                deviceId = "UnKnown";
            }
            return deviceId;
        }

        /// <summary>
        /// Unlike GetDeviceId there is no fallback: the editor returns an empty string, and the
        /// Java result is passed through as is.
        /// </summary>
        public static string GetDeviceUuid()
        {
            string deviceUuid = string.Empty;
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass nativeInfoClass = new AndroidJavaClass(nativeInfoClassName);
                deviceUuid = nativeInfoClass.CallStatic<string>("GetGoogleAdvertiseID");
            }
            return deviceUuid;
        }

        // https://developer.android.com/reference/android/provider/Settings.Secure.html#ACTION_ADD_ACCOUNT
        public static void GotoAddGoogleAccount()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass nativeInfoClass = new AndroidJavaClass(nativeInfoClassName);
                // Delegates to a static Java helper, which starts the intent itself; nothing is
                // returned to Unity.
                nativeInfoClass.CallStatic("StartAddGoogleAccountIntent");  
              
            }
        }

        public static long GetElapsedRealtime()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass nativeInfoClass = new AndroidJavaClass(nativeInfoClassName);	
                // Reads the value through the Java helper; the editor returns 0.
                long elapsed = nativeInfoClass.CallStatic<long>("GetElapsedRealtime");
                return elapsed;
            }
            return 0;
        }

        public static string GetAdmobDeviceId()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaClass settingClass = new AndroidJavaClass("android.provider.Settings$Secure");
                // Reads the android_id setting through the activity's content resolver.
                string androidId = settingClass.CallStatic<string>("getString", contentResolver, "android_id");

                // The id is hashed with AY_File.MD5Encrypt and upper-cased before it is returned;
                // the editor returns the fixed "SIMULATOR".
                return AY_File.MD5Encrypt(androidId).ToUpper();
            }
            return "SIMULATOR";
        }

        public static string GetInternalStoragePath()
        {          
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
                // Goes through the application context and returns the absolute path of its files
                // directory; the editor uses persistentDataPath.
                AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                AndroidJavaObject fileDir = context.Call<AndroidJavaObject>("getFilesDir");
                string internalFolder = fileDir.Call<string>("getAbsolutePath");    
                return internalFolder;
            } else {
                return Application.persistentDataPath;
            }
        }

        public static string GetExternalStoragePath()
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
                AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
                // Passing null as the type asks for the root of the app's external files directory
                // rather than a typed subfolder.
                AndroidJavaObject fileDir = context.Call<AndroidJavaObject>("getExternalFilesDir", null);
                string externalFolder = fileDir.Call<string>("getAbsolutePath");    
                return externalFolder;
            } else {
                return Application.persistentDataPath;
            }
        }

        public static void CopyToClipboard(string message)
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {
                AndroidJavaClass nativeInfoClass = new AndroidJavaClass(nativeInfoClassName);	
                // A no-op in the editor.
                nativeInfoClass.CallStatic("CopyToClipboard", message);
            }
        }

        /// <summary>
        /// Builds a text/plain ACTION_SEND intent, adds the message only when non-empty, and shows
        /// it in a chooser titled by subject.
        /// </summary>
        private static void NativeShare(string[] packageNames, string message, string subject = "Choose to Share")
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
                AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");

                if (!String.IsNullOrEmpty(message))
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), message);
                }
                if (packageNames != null)
                {
                    for (int i = 0; i < packageNames.Length; i++)
                    {
                        intentObject.Call<AndroidJavaObject>("setPackage", packageNames[i]);
                    }
                }
                AndroidJavaObject intentChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, subject);
                currentActivity.Call("startActivity", intentChooser);
            }
        }

        /// <summary>
        /// Reports whether the package manager has a launch intent for the given package; false in
        /// the editor.
        /// </summary>
        private static Boolean IsAppInstalled(string bundleID)
        {
            if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor)
            {
                AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                AndroidJavaObject launchIntent = null;
                try
                {
                    // getLaunchIntentForPackage returns null when the package is missing or has no
                    // launcher activity; an exception is logged and treated the same way.
                    launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
                }
                catch (Exception)
                {
                    Debug.Log(bundleID + " is not installed");
                }
                if (launchIntent == null)
                    return false;
                return true;
            }
            return false;
        }
    }
} // RalbeVex.Private
