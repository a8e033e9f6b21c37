/*
 * Schedules, cancels and clears local notifications through the Android class
 * com.unity.notification.UnityNotification, keeping every requested notification in
 * notificationDatas keyed by id. A persisted enable flag decides whether new entries are sent at
 * once, and turning it on or off reschedules or cancels every stored entry. Init clears shown
 * notifications, captures the source the app was opened from, and registers a callback that
 * repeats this whenever the app resumes. In the editor no Java class is created, so native calls
 * are logged or skipped and AreNotificationsEnabled reports true.
 */
using System;
using System.Collections.Generic;

using SimpleJSON;

using RalbeVex.Private;

using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace RalbeVex.Public
{
    public class AY_Notification
	{
		public const string logTag = "notify";
		private const string NOTIFICATION_SOURCE = "notification_source";

		// Notification
		private const string KEY_NOTIFICATION_ENABLE = "notification_enable";
		private static int notificationEnable = 1;

		private static Action<bool> nw;
		
		public static void Init()
		{
			// The saved flag wins; the app-level setting is only the default when nothing has been
			// stored.
			notificationEnable = AY_Data.GetInt("sys", KEY_NOTIFICATION_ENABLE, (AY_BaseGameApp.GetNotificationEnabled() ? 1 : 0));
		    // Runs on pause changes; on resume it clears notifications, which also refreshes
		    // openSource, and passes that source to the app.
		    Action<bool> onNotification = (isPause) =>
		    {
				if(!isPause)
				{
					CleanAllNotifications();
					if (AY_BaseGameApp.GetInstance() != null)
					{
						AY_BaseGameApp.GetInstance().DealWithNotificationSource(GetOpenSource());
					}
				}
		    };
			CleanAllNotifications(); //cancel notifications
			if (AY_BaseGameApp.GetInstance() != null)
			{
				AY_BaseGameApp.GetInstance().DealWithNotificationSource(GetOpenSource());
			}
			if(onNotification != null)
				AY_Helper.AddOnSystem(logTag, onNotification);
		}

		public static int GetEnable()
		{
			return notificationEnable;
		}

		/// <summary>
		/// Enabling while system notifications are off shows a dialog: OK opens the settings,
		/// enables the flag, reports it and tracks; Cancel reports the unchanged flag.
		/// IsRegisterLocalRequestShown always returns 1, so only IsLocalRegistered decides.
		/// </summary>
		public static void SetEnable(int isEnable, Action<int> callback = null)
		{
			if (isEnable > 0)
			{
                if(AY_Notification.IsRegisterLocalRequestShown() > 0 && AY_Notification.IsLocalRegistered() <=0)
				{
					AY_Utils.OpenAlertDialogNoBlod(AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsTitle, 
														   AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsMsg,
														   AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsOK,
														   AY_LocalizationForAY.localizationInfo.NotifyOpenSettingsCancel,
														   () => 
					{
						AY_Notification.OpenNotificationSettings();
						SetEnableInternal(isEnable); 
						if(callback != null)
						{
							callback(AY_Notification.notificationEnable);
						}
						AY_GTA.TrackeventSetNotificationsOn ();
					}, 
					() => 
					{
						if(callback != null)
						{
							callback(AY_Notification.notificationEnable);
						}
					});
				}
				else 
				{
					SetEnableInternal(isEnable);
					if(callback != null)
					{
						callback(AY_Notification.notificationEnable);
					}
					AY_GTA.TrackeventSetNotificationsOn ();
				}
			}
			else
			{
				SetEnableInternal(isEnable);
				if(callback != null)
				{
					// The callback receives the argument as passed, not the stored flag.
					callback(isEnable);
				}
				AY_GTA.TrackeventSetNotificationsOff ();
			}
		}

		/// <summary>
		/// Acts only when the sign changes: positive means on, zero or less off. Example: stored 1
		/// with request 2 returns early and stays 1.
		/// </summary>
		public static void SetEnableInternal(int isEnable)
		{	
			if ((notificationEnable > 0 && isEnable > 0) || (notificationEnable <= 0 && isEnable <= 0))
			{
				return;
			}
			
			notificationEnable = isEnable;
			AY_Data.SetInt("sys", KEY_NOTIFICATION_ENABLE, notificationEnable);
			
			if (notificationEnable > 0)
			{
				// Entries with an Android image path are rescheduled through the image variant,
				// the rest as plain notifications.
				foreach(int id in notificationDatas.Keys)
				{
					AY_NotificationData data = notificationDatas[id];
					if (string.IsNullOrEmpty(data.androidImagePath))
						SendNotification(data.androidTitle, data.androidMessage, data.androidTicker, id, data.afterDays, data.hour, data.minute, data.isRepeat, data.notificationSource);
					else
						SendNotificationWithImage(data.androidTitle, data.androidMessage, data.androidTicker, id, data.afterDays, data.hour, data.minute, data.isRepeat, data.androidImagePath, data.androidTextColor, data.notificationSource);
				}
			}
			else
			{
				foreach (int id in notificationDatas.Keys)
				{
					CancelNotification(id);
				}
				CleanAllNotifications();
			}
		}

		/// <summary>
		/// Storing by id replaces an earlier entry with the same id. The entry is kept even when
		/// disabled, so SetEnableInternal can send it once notifications are turned on. iosMessage
		/// is only stored.
		/// </summary>
		public static void AddNotification(string androidTitle, string androidMessage, string androidTicker, string iosMessage, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationSource = "")
		{
			AY_DebugForAY.LogFormat(logTag, "AddNotification: id:{0} afterDays:{1} hour:{2} minute:{3} isRepeat:{4}", id, afterDays, hour, minute, isRepeat.ToString());
			AY_NotificationData data = new AY_NotificationData(androidTitle, androidMessage, androidTicker, iosMessage, id, afterDays, hour, minute, isRepeat, notificationSource);
			notificationDatas[id] = data;
			
			if (notificationEnable > 0)
			{
				SendNotification(androidTitle, androidMessage, androidTicker, id, afterDays, hour, minute, isRepeat, notificationSource);
			}
		}

		public static void AddNotificationWithTexture(string androidTitle, string androidMessage, string androidTicker, string androidTextColor, string iosTitle, string iosSubTitle, string iosMessage, Texture2D texture, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationSource = "")
		{
			// The same saved file path is used as both the Android and iOS image.
			string imagePath = SaveImage(texture, id);
			AddNotificationWithImage(androidTitle, androidMessage, androidTicker, imagePath, androidTextColor, iosTitle, iosSubTitle, iosMessage, imagePath, id, afterDays, hour, minute, isRepeat, notificationSource);
		}

		public static void AddNotificationWithImageName(string androidTitle, string androidMessage, string androidTicker, string androidTextColor, string iosTitle, string iosSubTitle, string iosMessage, string imageName, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationSource = "")
		{
			// The Android path stays relative, while the iOS path is made absolute under the
			// streaming assets folder.
			string androidImagePath = string.Format("RalbeVex/UnityNotification/{0}", imageName);
			string iosImagePath = System.IO.Path.Combine(Application.streamingAssetsPath, androidImagePath);
			AddNotificationWithImage(androidTitle, androidMessage, androidTicker, androidImagePath, androidTextColor, iosTitle, iosSubTitle, iosMessage, iosImagePath, id, afterDays, hour, minute, isRepeat, notificationSource);
		}
		
		private static void AddNotificationWithImage(string androidTitle, string androidMessage, string androidTicker, string androidImagePath, string androidTextColor, string iosTitle, string iosSubTitle, string iosMessage, string iosImagePath, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationSource = "")
		{
			AY_DebugForAY.LogFormat(logTag, "AddNotificationWithImage: id:{0} afterDays:{1} hour:{2} minute:{3} isRepeat:{4}", id, afterDays, hour, minute, isRepeat.ToString());
			AY_NotificationData data = new AY_NotificationData(androidTitle, androidMessage, androidTicker, androidTextColor, androidImagePath, iosTitle, iosSubTitle, iosMessage, iosImagePath, id, afterDays, hour, minute, isRepeat, notificationSource);
			notificationDatas[id] = data;
			
			if (notificationEnable > 0)
			{
				SendNotificationWithImage(androidTitle, androidMessage, androidTicker, id, afterDays, hour, minute, isRepeat, androidImagePath, androidTextColor, notificationSource);
			}
		}
		
		public static void RemoveAllNotifications()
		{
			// Each id is both cancelled and cleaned before the dictionary is emptied.
			foreach(int id in notificationDatas.Keys)
			{
				CancelNotification(id);
				CleanNotification(id);
			}
			notificationDatas.Clear();
		}
		
		public static void RemoveNotification(int id)
		{
			// Unknown ids are ignored, so no native call is made for them.
			if (notificationDatas.ContainsKey(id))
			{
				notificationDatas.Remove(id);
				CancelNotification(id);
				CleanNotification(id);
			}
		}
		
		private static Dictionary<int, AY_NotificationData> notificationDatas = new Dictionary<int, AY_NotificationData>();

		public static void MarkRegisterLocalRequstShown()
		{
		}
		
		public static int IsRegisterLocalRequestShown()
		{
            return 1;
		}
		
		
		public static int IsLocalRegistered()
		{
            return AreNotificationsEnabled() ? 1 : 0;
		}

		private static Dictionary<string, bool> notifyBusyingTags = new Dictionary<string, bool>();

		private static void SetBusyingTag (string tag, bool isBusying)
		{
		    // Null or empty tags are ignored, so they never count toward IsBusying.
		    if (!string.IsNullOrEmpty (tag)) {
		        notifyBusyingTags [tag] = isBusying;
		    }
		}

		public static bool IsBusying ()
		{
			// True while any tag is marked busy.
			return notifyBusyingTags.ContainsValue (true);
		}
		
		/// <summary>
		/// Forces the enable flag on without a dialog and always reports 1.
		/// </summary>
		public static void RegisterLocal(Action<int> callback = null)
		{
            AY_Notification.SetEnableInternal(1);
            if(callback != null)
            {
                callback(1);
            }
		}

		public static void OpenNotificationSettings()
		{
			_OpenNotificationSettings();
		}
		
		private static string openSource = string.Empty;
		public static string GetOpenSource()
		{
			return openSource;
		}
		
		private static string SaveImage(Texture2D texture, int notificationId)
		{
			// One file per id under internal storage, so a later texture for the same id
			// overwrites the earlier image.
			string path = System.IO.Path.Combine(AY_File.GetInternalStoragePath(), string.Format("notification/notification_image_{0}.png", notificationId));
			string directoryName = System.IO.Path.GetDirectoryName(path);
			if(!System.IO.Directory.Exists(directoryName))
			{
				System.IO.Directory.CreateDirectory(directoryName);
			}
			
			var bytes = texture.EncodeToPNG();
			System.IO.File.WriteAllBytes(path, bytes);
			
			return path;
		}
		
		private static void SendNotification(string title, string message, string ticker, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationSource = "")
		{			
			// A repeating notification is sent with repeat value -1 and a one-off with 0.
			SetNotification(id, afterDays, hour, minute, isRepeat ? -1 : 0, title, message, ticker, notificationSource);
		}
		
		private static void SendNotificationWithImage(string title, string message, string ticker, int id, int afterDays, int hour, int minute, bool isRepeat, string notificationImage, string textColor, string notificationSource = "")
		{
			SetNotificationWithImage(id, afterDays, hour, minute, isRepeat ? -1 : 0, title, message, ticker, notificationImage, textColor, notificationSource);
		}

		private static void SetNotification(int id, int afterDays, int hour, int minute, long repeateTime, string title, string message, string ticker, string notificationSource)
		{
			AY_DebugForAY.LogFormat (logTag, "SetNotificationAndorid: id:{0} afterDays:{1} hour:{2} minute:{3} repeateTime:{4}", id, afterDays, hour, minute, repeateTime);
			NotificationClassCallStatic ("SetNotification", new object[] { id, afterDays, hour, minute, repeateTime, title, message, ticker, notificationSource});
		}
		
		private static void SetNotificationWithImage(int id, int afterDays, int hour, int minute, long repeateTime, string title, string message, string ticker, string notificationImage, string textColor, string notificationSource)
		{
			AY_DebugForAY.LogFormat (logTag, "SetNotificationWithImageAndorid: id:{0} afterDays:{1} hour:{2} minute:{3} repeateTime:{4}", id, afterDays, hour, minute, repeateTime);
			NotificationClassCallStatic ("SetNotificationWithImage", new object[] { id, afterDays, hour, minute, repeateTime, title, message, ticker, notificationImage, textColor, notificationSource});
		}

		private static void CancelNotification(int id)
		{
			AY_DebugForAY.LogFormat (logTag, "CancelNotificationAndorid: id:{0}", id);
			NotificationClassCallStatic ("CancelNotification", new object[] { id });
		}
		
		private static void CleanNotification(int id)
		{
			AY_DebugForAY.LogFormat (logTag, "CleanNotificationAndorid: id:{0}", id);
			NotificationClassCallStatic ("CleanNotification", new object[] { id });
		}
		
		private static void CleanAllNotifications()
		{
			AY_DebugForAY.LogFormat (logTag, "CleanAllNotificationsAndorid");
			// The source is read before ClearIntent runs; if the current activity is null,
			// openSource becomes null.
			openSource = AY_Android.GetCurrentActivity()?.CallStatic<string>("GetNotificationSource");
			NotificationClassCallStatic ("CleanAllNotifications");
			NotificationClassCallStatic ("ClearIntent");
		}
		
		private static string unityNotificationClassName = "com.unity.notification.UnityNotification";
		private static AndroidJavaClass unityNotificationClass = null;
		/// <summary>
		/// Creates and caches the Java class on first use outside the editor; in the editor the
		/// class stays null and the result defaults to true.
		/// </summary>
		private static bool AreNotificationsEnabled()
		{
			bool result = true;
			if (unityNotificationClass == null && 
				Application.platform != RuntimePlatform.WindowsEditor && 
				Application.platform != RuntimePlatform.OSXEditor)
			{
				unityNotificationClass = new AndroidJavaClass(unityNotificationClassName);
			}
			
			if (unityNotificationClass != null)
			{
				result = unityNotificationClass.CallStatic<bool>("AreNotificationsEnabled");
			}
			
			return result;
		}

        private static void _OpenSettings()
        {
            NotificationClassCallStatic ("OpenSettings");
        }

		private static void _OpenNotificationSettings()
		{
			NotificationClassCallStatic ("OpenNotificationSettings");
		}
		
		/// <summary>
		/// Shared entry for every native call: lazily creates the Java class outside the editor,
		/// and in the editor only logs and skips the call.
		/// </summary>
		private static void NotificationClassCallStatic(string methodName, params object[] args)
		{
			if (unityNotificationClass == null)
			{
				if (Application.platform != RuntimePlatform.WindowsEditor && 
					Application.platform != RuntimePlatform.OSXEditor)
				{
					unityNotificationClass = new AndroidJavaClass(unityNotificationClassName);
				}
				else
				{
					AY_DebugForAY.Log(logTag, "SetNotification would not show a notification in editor");
				}
			}
			if (unityNotificationClass != null)
			{
				unityNotificationClass.CallStatic(methodName, args);
			}
		}
	}
}
