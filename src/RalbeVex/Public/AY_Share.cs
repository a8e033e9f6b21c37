/*
 * Offers native sharing through static calls on a Java class, with a generic chooser plus
 * Facebook, Twitter, email and SMS channels. Each public entry tracks the share, wraps the
 * caller's callback with CreateCallback, stores it with AY_ShareHelper under an action ID and
 * passes that ID as the first argument of the Java call. Texture shares first request external
 * storage permission, then save a PNG in external or internal storage depending on the answer and
 * pick the matching Java method. Without the Java class, as in the editors, calls report code 1 at
 * once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using RalbeVex.Private;

namespace RalbeVex.Public {

    public class AY_Share {

        /// <summary>
        /// logTag is the busy tag for most calls and the key under which every wrapper mutes and
        /// unmutes audio.
        /// </summary>
        public const string logTag = "share";
        public const int RESULT_CODE_SUCCESSED = 0;
        /// <summary>
        /// Code 1 is also what NativeShareClassCallStatic delivers when the Java class is absent.
        /// </summary>
        public const int RESULE_CODE_FAILED = 1;
        public const int RESULT_GRANT_EXTERNAL_SUCCESSED = 0;
        public const int RESULT_GRANT_EXTERNAL_FAILED = 1;


        /// <summary>
        /// Maps a busy tag to whether a share under it is in progress; entries are set true when a
        /// wrapper is made and false when it runs, and are never removed.
        /// </summary>
        static Dictionary<string, bool> shareBusyingTags = new Dictionary<string, bool>();
        static string nativeShareClassName = "com.unity.nativeshare.NativeShare";
        static AndroidJavaClass nativeShareClass;
        /// <summary>
        /// The Java class is loaded on every platform other than the Windows and macOS editors; in
        /// those editors nativeShareClass stays null and the fallbacks below apply.
        /// </summary>
        static AY_Share() {
            if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor){
                nativeShareClass = new AndroidJavaClass(nativeShareClassName);
            }
        }
        private static void SetBusyingTag(string tag, bool isBusying){
            if(!string.IsNullOrEmpty(tag)){
                shareBusyingTags[tag] = isBusying;
            }
        }

        /// <summary>
        /// True while any tag is still marked busy, so a share under one tag keeps this true after
        /// another tag has finished; the editor check returns false first.
        /// </summary>
        public static bool IsBusying(){
            if(AY_Utils.isEditor()){
                return false;
            }
            return shareBusyingTags.ContainsValue(true);
        }

        public static void ShareWithTexture(string title, string message, string url, Texture2D texture, Action<int> callback = null) {
            AY_GTA.TrackeventShare("classics", message, string.Empty);
            // This wrapper uses its own busy tag and is nested inside the share-tag wrappers added
            // further down; the inner wrapper runs first and hands the result on, clearing both
            // tags.
            callback = CreateCallback("classsic", callback);
            ShareAllContent(title, message + "\n" + url, null, texture, callback);
        }

        public static void ShareWithStreamingAssets(string title, string message, string url, string imageName, Action<int> callback = null) {
            AY_GTA.TrackeventShare("classics", message, string.Empty);
            callback = CreateCallback("classsic", callback);
            // The image path is built under the streaming assets folder and sent straight to the
            // Java call with a null url, skipping the permission request and the extra share-tag
            // wrapper used for textures.
            ShareAllContentAndroid(title, message + "\n" + url, null, Path.Combine(Application.streamingAssetsPath, imageName), callback);
        }

        /// <summary>
        /// A null texture skips the permission step and shares text only through the internal
        /// variant; otherwise the image is saved once the permission answer arrives.
        /// </summary>
        private static void ShareAllContent(string title, string message, string url, Texture2D texture, Action<int> callback = null){
            if(texture == null){
                ShareAllContentFromInternal(title, message, url, null, callback);
            }else{
                // RequestExternalPermission wraps this callback, and its wrapper clears the share
                // tag before this code runs; the next share call sets the tag again, so IsBusying
                // is true again once the share starts.
                Action<int> onPermissionCallback = (ret) => {     
                    string storagePath = (ret == RESULT_GRANT_EXTERNAL_SUCCESSED ? AY_File.GetExternalStoragePath() : AY_File.GetInternalStoragePath());
                    string imagePath = SaveImage(texture, storagePath);
                    if (ret == RESULT_GRANT_EXTERNAL_SUCCESSED ) {
                        ShareAllContentFromExternal(title, message, url, imagePath, callback);
                    } else {
                        ShareAllContentFromInternal(title, message, url, imagePath, callback);
                    }
                };
                RequestExternalPermission(onPermissionCallback);
            }     
        }

        /// <summary>
        /// Same permission-then-save flow as ShareAllContent for a message and image: a grant goes
        /// to ShareFromExteral, a denial to Share, each tracking its own event.
        /// </summary>
        public static void ShareTexture(string message, Texture2D texture, Action<int> callback = null){
            Action<int> onPermissionCallback = (ret) => {
                string storagePath = (ret == RESULT_GRANT_EXTERNAL_SUCCESSED ? AY_File.GetExternalStoragePath() : AY_File.GetInternalStoragePath());
                string imagePath = SaveImage(texture, storagePath);
                if (ret == RESULT_GRANT_EXTERNAL_SUCCESSED) {
                    ShareFromExteral(message, imagePath, callback);
                } else {
                    Share(message, imagePath, callback);
                }
            };
            RequestExternalPermission(onPermissionCallback);
        }

        /// <summary>
        /// Writes to images/share_image_&lt;UTC seconds&gt;.png under storagePath, creating the
        /// folder if needed and passing it to AY_File.DirectoryClear before writing; at 1234
        /// seconds the file is images/share_image_1234.png. The texture is handed to Object.Destroy
        /// after encoding, so callers must not reuse it.
        /// </summary>
        public static string SaveImage(Texture2D texture, string storagePath){
            string filePath = Path.Combine(storagePath, string.Format("images/share_image_{0}.png", AY_Utils.GetUtcDtSec()));
            string directory = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directory)) {
                Directory.CreateDirectory(directory);
            } 
            AY_File.DirectoryClear(directory);
            byte[] bytes = texture.EncodeToPNG();
            UnityEngine.Object.Destroy(texture);
            File.WriteAllBytes(filePath, bytes);
            return filePath;
        }

        public static void ShareFromExteral(string message, string imagePath, Action<int> callback = null) {
            AY_GTA.TrackeventShare("classics", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareFromExternalAndroid(message, imagePath, callback);
        }

        /// <summary>
        /// The result is compared with RESULT_GRANT_EXTERNAL_SUCCESSED (0) by the texture flows to
        /// choose external or internal storage.
        /// </summary>
        public static void RequestExternalPermission(Action<int> callback = null){
            callback = CreateCallback(logTag, callback);
            RequestExternalPermissionAndroid(callback);
        }

        public static bool CheckExternalPermission(){
            return CheckExternalPermissionAndroid();
        }

        public static int GetDeviceBuildVersion(){
            return GetDeviceBuildVersionAndroid();
        }

        private static void ShareAllContentFromInternal(string title, string message, string url, string imagePath, Action<int> callback = null) {
            callback = CreateCallback(logTag, callback);
            ShareAllContentAndroid(title, message, url, imagePath, callback);
        }


        private static void ShareAllContentFromExternal(string title, string message, string url, string imagePath, Action<int> callback = null) {
            callback = CreateCallback(logTag, callback);
            ShareAllContentFromExternalAndroid(title, message, url, imagePath, callback);
        }

        public static void Share(string message, string imagePath, Action<int> callback = null){
            AY_GTA.TrackeventShare("classics", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareAndroid(message, imagePath, callback);
        }

        /// <summary>
        /// Shares a link from GetShareLink with no image; the overload below shares an image path
        /// with an empty message.
        /// </summary>
        public static void ShareWithFacebook(Action<int> callback = null, string mode = "app", int level = 0){
            AY_GTA.TrackeventShare("fb", string.Empty, string.Empty);
            callback = CreateCallback(logTag, callback);
            string shareLink = GetShareLink(mode,level);
            ShareWithFacebookAndroid(shareLink, null, callback);
        }

        public static void ShareWithFacebook(string imagePath, Action<int> callback = null){
            AY_GTA.TrackeventShare("fb", string.Empty, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithFacebookAndroid(string.Empty, imagePath, callback);
        }

        public static void ShareWithTwitter(string message, Action<int> callback = null, string mode = "app", int level = 0) {
            AY_GTA.TrackeventShare("tw", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithTwitterAndroid(message + "\n" + GetShareLink(mode,level), null, callback);
        }

        public static void ShareWithTwitter(string message, string imagePath, Action<int> callback = null) {
            AY_GTA.TrackeventShare("tw", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithTwitterAndroid(message, imagePath, callback);
        }

        public static void ShareWithEMail(string subject, string message, string imagePath, Action<int> callback = null) {
            AY_GTA.TrackeventShare("email", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithEMailAndroid(subject, message, imagePath, callback);
        }

        public static void ShareWithEMail(string subject, string message, string link, string imagePath, Action<int> callback = null) {
            AY_GTA.TrackeventShare("email", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithEMailAndroid(subject, message, link, imagePath, callback);
        }

        public static void ShareWithSMS(string message, string imagePath = null, Action<int> callback = null){
            AY_GTA.TrackeventShare("sms", message, string.Empty);
            callback = CreateCallback(logTag, callback);
            ShareWithSMSAndroid(message, imagePath, callback);
        }

        /// <summary>
        /// Fills the page name from app id, version, target type, mode and level, then appends the
        /// escaped base64 tracking parameters as rt; with app id 12, version 3, target 1 and the
        /// defaults the page is a12_v3_t1_mapp_l0.html. GetBaseShareLink builds the same page name
        /// without the rt query.
        /// </summary>
        public static string GetShareLink(string mode = "app", int level = 0){
            string baseSharelink = "http://share-page.example/nfs/a{0}_v{1}_t{2}_m{3}_l{4}.html?rt={5}";
            string shareLink = string.Format(baseSharelink, AY_Data.GetString("appcfg","aid",string.Empty), AY_Data.GetString("appcfg","ver",string.Empty), AY_Utils.GetTargetType(), mode, level, WWW.EscapeURL(AY_GTA.GetBase64Params()));
            return shareLink;
        }

        public static string GetBaseShareLink(string mode = "app", int level = 0){
            string baseSharelink = "http://share-page.example/nfs/a{0}_v{1}_t{2}_m{3}_l{4}.html";
            string shareLink = string.Format(baseSharelink, AY_Data.GetString("appcfg","aid",string.Empty), AY_Data.GetString("appcfg","ver",string.Empty), AY_Utils.GetTargetType(), mode, level);
            return shareLink;
        }

        /// <summary>
        /// Marks busyingTag busy and mutes audio under logTag now, and returns a wrapper that
        /// undoes both before calling the caller's callback, if any; the mute key is logTag
        /// whatever the busy tag.
        /// </summary>
        private static Action<int> CreateCallback(string busyingTag, Action<int> callback){
            SetBusyingTag(busyingTag, true);
            AY_AudioMgr.SetAudioMute(logTag, true);
            Action<int> callbackFun = (ret) => {
                SetBusyingTag(busyingTag,  false);
                AY_AudioMgr.SetAudioMute(logTag, false);
                if(callback!=null){
                    callback(ret);
                }
            };
            return callbackFun;
        }

        /// <summary>
        /// Without the Java class the first argument, the action ID string, fires the stored
        /// callback at once with 1, so callers still get a result; with no arguments nothing
        /// happens.
        /// </summary>
        private static void NativeShareClassCallStatic(string methodName,params object[] args){
            if (nativeShareClass != null){
                nativeShareClass.CallStatic(methodName, args);
            }else if (args.Length > 0) {
                AY_ShareHelper.InvokeAction(args[0].ToString(), 1);
            }
        }

         /// <summary>
         /// Asks the Android package manager for a launch intent; an exception or a null intent
         /// counts as not installed, and the editors return false, so Facebook and Twitter shares
         /// there go to the alert.
         /// </summary>
         private static bool IsAppInstalled(string bundleID){
            if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject packageManager = currentActivity.Call<AndroidJavaObject>("getPackageManager");
                AndroidJavaObject launchIntent = null;
                try {
                    launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
                } catch (System.Exception) {
                    Debug.Log(bundleID + " is not installed");
                }
                if (launchIntent == null) {
                    return false;
                }
                return true;
            }
            return false;
        }

        private static void RequestExternalPermissionAndroid(Action<int> callback){
            // The callback is stored under an action ID that travels as the first argument of the
            // Java call.
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("RequestExternalPermission", actionID.ToString());
        }

        /// <summary>
        /// Returns true when the Java class is absent.
        /// </summary>
        private static bool CheckExternalPermissionAndroid(){
            if(nativeShareClass != null){
                bool isGrant = nativeShareClass.CallStatic<bool>("CheckExternalPermission");
                return isGrant;
            }
            return true;
        }

        /// <summary>
        /// Returns 0 when the Java class is absent.
        /// </summary>
        private static int GetDeviceBuildVersionAndroid(){
             if(nativeShareClass != null){
                return nativeShareClass.CallStatic<int>("GetDeviceBuildVersion");
            }
            return 0;
        }

        private static void ShareAllContentAndroid(string title, string message, string url, string imagePath, Action<int> callback = null) {
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareAllContent", actionID.ToString(), title, message, url, imagePath, "Choose to share...");
        }

        private static void ShareAllContentFromExternalAndroid(string title, string message, string url, string imagePath, Action<int> callback = null) {
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareAllContentFromExternal", actionID.ToString(), title, message, url, imagePath, "Choose to share...");
        }

        private static void ShareFromExternalAndroid(string message, string imagePath, Action<int> callback){
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareFromExternal", actionID.ToString(), message, imagePath, "Choose to share...");
        }

        private static void ShareAndroid(string message, string imagePath, Action<int> callback) {
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("Share", actionID.ToString(), message, imagePath, "Choose to share...");
        }

        private static void ShareWithFacebookAndroid(string message, string imagePath, Action<int> callback){
            string bundleID = "com.facebook.katana";
            // When the app is missing no action ID is registered; the alert's button action calls
            // the wrapped callback with 1 directly, which still clears the busy tag and the audio
            // mute.
            if (IsAppInstalled(bundleID)) {
                int actionID = AY_ShareHelper.AddAction(callback);
                NativeShareClassCallStatic("ShareWithFacebook", actionID.ToString(), message, imagePath);
            } else {
                AY_Android.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.FbAccountTitle, AY_LocalizationForAY.localizationInfo.FbAccountMsg, AY_LocalizationForAY.localizationInfo.BtnOK, () => {
                    if(callback != null){
                        callback(RESULE_CODE_FAILED);
                    }
                }); 
            }
        }

        private static void ShareWithTwitterAndroid(string message, string imagePath, Action<int> callback) {
            string bundleID = "com.twitter.android";
            if (IsAppInstalled(bundleID)) {
                int actionID = AY_ShareHelper.AddAction(callback);
                NativeShareClassCallStatic("ShareWithTwitter", actionID.ToString(), message, imagePath);
            } else {
                AY_Android.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.TwAccountTitle, AY_LocalizationForAY.localizationInfo.TwAccountMsg, AY_LocalizationForAY.localizationInfo.BtnOK, () => {
                    if(callback != null){
                        callback(RESULE_CODE_FAILED);
                    }
                }); 
            }
        }

        /// <summary>
        /// This overload sends three strings and the chooser title after the ID; the one below adds
        /// the link before the image path.
        /// </summary>
        private static void ShareWithEMailAndroid(string subject, string message, string imagePath, Action<int> callback) {
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareWithEMail", actionID.ToString(), subject, message, imagePath, "Choose to share...");
        }

        private static void ShareWithEMailAndroid(string subject, string message, string link, string imagePath, Action<int> callback) {
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareWithEMail", actionID.ToString(), subject, message, link, imagePath, "Choose to share...");
        }

        private static void ShareWithSMSAndroid(string message, string imagePath, Action<int> callback){
            int actionID = AY_ShareHelper.AddAction(callback);
            NativeShareClassCallStatic("ShareWithSMS", actionID.ToString(), message, imagePath, "Choose to share...");
        }

    }

}
