/*
 * Base of the game's app object. Awake makes it the instance the SDK talks to: the SDK calls the
 * game back through the statics here when the app version changed (OnVersionUpdate) and for each
 * redeem action (DealRedeemAction, which returns whether it was handled). The notification
 * default and the ad banner background are settings of the app object.
 */
using SimpleJSON;
using UnityEngine;

namespace RalbeVex.Public
{
    public class AY_BaseGameApp : MonoBehaviour
    {
        private static AY_BaseGameApp instance;

        [SerializeField]
        private bool m_NotificationEnabled = true;

        [SerializeField]
        private AY_AdBannerBGStyle m_AdBannerBGStyle = AY_AdBannerBGStyle.None;

        public static AY_BaseGameApp GetInstance()
        {
            return instance;
        }

        protected virtual void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Called once at start when the app's version code differs from the one of the last run.
        /// </summary>
        protected virtual void OnVersionUpdate()
        {
        }

        /// <summary>
        /// A redeem action that the SDK left to the game; returns whether it was handled.
        /// </summary>
        protected virtual bool DealRedeemAction(JSONNode actionJson)
        {
            return false;
        }

        /// <summary>
        /// The source of the notification that opened the app ("" when none), at start and on
        /// each resume.
        /// </summary>
        public virtual void DealWithNotificationSource(string source)
        {
        }

        public static void OnVersionUpdateInter()
        {
            if (instance != null)
            {
                instance.OnVersionUpdate();
            }
        }

        public static void DealRedeemActionInter(JSONNode actionJson)
        {
            if (instance != null)
            {
                instance.DealRedeemAction(actionJson);
            }
        }

        /// <summary>
        /// Whether notifications are on before the player has chosen.
        /// </summary>
        public static bool GetNotificationEnabled()
        {
            if (instance != null)
            {
                return instance.m_NotificationEnabled;
            }
            return true;
        }

        public static AY_AdBannerBGStyle GetAdBannerBGStyle()
        {
            if (instance != null)
            {
                return instance.m_AdBannerBGStyle;
            }
            return AY_AdBannerBGStyle.None;
        }
    }
}
