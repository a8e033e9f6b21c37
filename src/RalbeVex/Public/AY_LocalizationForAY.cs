/*
 * The SDK's own interface texts (alerts of purchases, restores, redeem codes, sharing and
 * notifications), in English.
 */
namespace RalbeVex.Public
{
    /// <summary>
    /// Each text is a public, writable field with an English default, and the one static instance
    /// below holds the values in use, so different wording means setting those fields or replacing
    /// the instance.
    /// </summary>
    public class AY_LocalizationForAY
    {
        public class LocalizationInfo
        {
            /// <summary>
            /// These are generic button captions; the notification alert further down has its own
            /// pair.
            /// </summary>
            public string BtnOK = "OK";
            public string BtnCancel = "Cancel";

            /// <summary>
            /// PurchaseArriveTitle and FreePurchaseArriveTitle start with the same words but are
            /// separate fields, so changing one leaves the other as it is.
            /// </summary>
            public string PurchaseArriveTitle = "Purchase Complete";
            public string PurchaseArriveMsg = "Your earlier purchase has been delivered.";
            public string FreePurchaseTitle = "Already Purchased";
            public string FreePurchaseMsg = "You already own this item. Get it again for free?";
            public string FreePurchaseArriveTitle = "Purchase Complete";
            public string FreePurchaseArriveMsg = "Your item has been delivered.";

            public string GoogleAddAccountTitle = "Google Account Needed";
            public string GoogleAddAccountMsg = "Please sign in with a Google account to make purchases.";
            public string GoogleAddAccountLogin = "Sign In";

            public string RestoreTitle = "Restore Purchases";
            public string RestoreMsgSuccess = "Your purchases have been restored.";
            public string RestoreMsgFail = "Restore failed. Please try again later.";
            public string RestoreMsgNothing = "There are no purchases to restore.";
            public string RestoreMsgAccountError = "Please sign in with a Google account to restore your purchases.";

            public string RedeemErrorTitle = "Redeem Failed";
            public string RedeemErrorMsgNet = "The code could not be redeemed. Please check your network connection and try again.";
            public string RedeemErrorMsgNullId = "Please enter a redeem code.";
            public string RedeemSuccessTitle = "Redeem Successful";
            public string RedeemSuccessMsg = "Your reward has been delivered.";

            /// <summary>
            /// The Facebook and Twitter texts tell the user that the app is missing, not that a
            /// share failed.
            /// </summary>
            public string FbAccountTitle = "Facebook Not Installed";
            public string FbAccountMsg = "Please install the Facebook app to share.";
            public string TwAccountTitle = "Twitter Not Installed";
            public string TwAccountMsg = "Please install the Twitter app to share.";

            /// <summary>
            /// NotifyOpenSettingsOK and NotifyOpenSettingsCancel are this alert's own button
            /// captions, kept apart from BtnOK and BtnCancel.
            /// </summary>
            public string NotifyOpenSettingsTitle = "Turn On Notifications";
            public string NotifyOpenSettingsMsg = "Notifications are turned off for this app. Turn them on in Settings?";
            public string NotifyOpenSettingsOK = "Settings";
            public string NotifyOpenSettingsCancel = "Not Now";
        }

        /// <summary>
        /// The instance is created once, when the class is first used. Because it is a public
        /// static field, it can be replaced as a whole, and code that still holds the old instance
        /// keeps the old texts.
        /// </summary>
        public static LocalizationInfo localizationInfo = new LocalizationInfo();
    }
}
