/*
 * Holds the settings for one local notification as read-only values set once in a constructor:
 * per-platform text and media, a day offset with hour and minute, a repeat flag, a source tag and
 * the creation time. The shorter constructor fills only the Android text and the iOS message,
 * leaving the iOS title, subtitle and attachment and the Android image path and text color null.
 */
using System;
using UnityEngine;

namespace RalbeVex.Public {
    internal class AY_NotificationData {

        public int notificationId { get; private set; }
        public string androidTitle { get; private set; }
        public string androidMessage { get; private set; }
        public string androidTicker { get; private set; }
        public string androidImagePath { get; private set; }
        public string androidTextColor { get; private set; }
        public string iosTitle { get; private set; }
        public string iosSubTitle { get; private set; }
        public string iosMessage { get; private set; }
        public string iosAttachmentPath { get; private set; }
        public int afterDays { get; private set; }
        public int hour { get; private set; }
        public int minute { get; private set; }
        public bool isRepeat { get; private set; }
        public string notificationSource { get; private set; }
        public DateTime generateDate { get; private set; }

        /// <summary>
        /// Null Android title, message, ticker and iOS message become empty strings, so readers of
        /// those four never see null here; notificationSource is stored as given and may be null.
        /// </summary>
        public AY_NotificationData(string mAndroidTitle, string mAndroidMessage, string mAndroidTicker, string miOSMessage
                               , int mId, int mAfterDays, int mHour, int mMinute, bool mIsRepeat, string mNotificationSource) {

            notificationId = mId;
            androidTitle = mAndroidTitle != null ? mAndroidTitle : string.Empty;
            androidMessage = mAndroidMessage != null ? mAndroidMessage : string.Empty;
            androidTicker = mAndroidTicker != null ? mAndroidTicker : string.Empty;
            iosMessage = miOSMessage != null ? miOSMessage : string.Empty;
            afterDays = mAfterDays;
            hour = mHour;
            minute = mMinute;
            isRepeat = mIsRepeat;
            notificationSource = mNotificationSource;
            // generateDate takes local time from DateTime.Now at construction, not UTC.
            generateDate = DateTime.Now;
        }

        /// <summary>
        /// Only the three Android text fields are null-guarded in this constructor; the image path,
        /// text color and every iOS field, including iosMessage, are kept as passed and may be
        /// null, unlike in the shorter constructor.
        /// </summary>
        public AY_NotificationData(string mAndroidTitle, string mAndroidMessage, string mAndroidTicker, string mAndroidTextColor, string mAndroidImagePath
                               , string miOSTitle, string miOSSubTitle, string miOSMessage, string miOSAttachmentPath
                               , int mId, int mAfterDays, int mHour, int mMinute, bool mIsRepeat, string mNotificationSource) {

            notificationId = mId;
            androidTitle = mAndroidTitle != null ? mAndroidTitle : string.Empty;
            androidMessage = mAndroidMessage != null ? mAndroidMessage : string.Empty;
            androidTicker = mAndroidTicker != null ? mAndroidTicker : string.Empty;
            androidImagePath = mAndroidImagePath;
            androidTextColor = mAndroidTextColor;
            iosTitle = miOSTitle;
            iosSubTitle = miOSSubTitle;
            iosMessage = miOSMessage;
            iosAttachmentPath = miOSAttachmentPath;
            afterDays = mAfterDays;
            hour = mHour;
            minute = mMinute;
            isRepeat = mIsRepeat;
            notificationSource = mNotificationSource;
            generateDate = DateTime.Now;
        }

    }

}
