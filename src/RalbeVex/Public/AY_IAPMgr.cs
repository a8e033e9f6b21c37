/*
 * Runs in-app purchasing on iOS, Google Play and Amazon through OpenIAB, driven by a product table
 * keyed by iap key. Init loads that table, the store prices cached by the last query and a file of
 * purchases already granted; on a device it then maps each key to its store product id and starts
 * the billing library. One purchase runs at a time: Purchase stores the pending key, payload and
 * callback in static fields, and the OpenIAB event handlers attached in AddEvent finish it, grant
 * items through AY_ItemMgr, clear the busy flag and start the next queued request. Inventory
 * queries set updatingPrice, and coroutines wait on that flag before they read the cached
 * inventory to grant, consume or restore purchases. The delivered-purchase file, matched on
 * purchase time plus key, stops a consumable from being granted a second time. Most members index
 * the product table directly, so Init must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OnePF;
using RalbeVex.Private;
using SimpleJSON;
using UnityEngine;

namespace RalbeVex.Public
{
    /// <summary>
    /// All state is static, so there is one purchase session, one restore session and one cached
    /// inventory for the whole process.
    /// </summary>
    public class AY_IAPMgr
    {
        /// <summary>
        /// Used both as the log category and as the AY_Data key under which store prices are saved
        /// (Init reads it back, OnQueryInventorySucceeded writes it).
        /// </summary>
        public const string logTag = "iap";

        /// <summary>
        /// Result codes passed to the callback given to Purchase, including queued and simulated
        /// purchases.
        /// </summary>
        public const int PURCHASE_RESULT_SUCCESSED = 0;
        public const int PURCHASE_RESULT_FAILED = 1;
        public const int PURCHASE_RESULT_CANCELED = 2;
        public const int PURCHASE_RESULT_BUSYING = 3;
        public const int PURCHASE_RESULT_ALREADY_DELIVERED = 4;
        public const int PURCHASE_RESULT_BILLING_UNAVAILABLE = 5;

        /// <summary>
        /// Result codes for Restore's callback; NotificationRestoreResult picks its dialog text
        /// from these same values.
        /// </summary>
        public const int ENTITLED_RESTORE_SUCCESSED = 0;
        public const int ENTITLED_RESTORE_FAILED = 1;
        public const int ENTITLED_RESTORE_NOTHING = 2;
        public const int ENTITLED_RESTORE_ACCOUNT_ERROR = 3;

        /// <summary>
        /// Result codes passed to the RestoreSubScriptionItems callback.
        /// </summary>
        public const int SUBSCRIPTION_RESTORE_SUCCESSED = 0;
        public const int SUBSCRIPTION_RESTORE_FAILED = 1;
        public const int SUBSCRIPTION_RESTORE_BUSYING = 2;
        public const int SUBSCRIPTION_RESTORE_ACCOUNT_ERROR = 3;
        public const int SUBSCRIPTION_RESTORE_NETWORK_ERROR = 4;

        /// <summary>
        /// Values of the iap_type field in a product entry; GetIapType treats an entry with no type
        /// as consumable.
        /// </summary>
        public const string IAP_TYPE_CONSUMABLE = "consumable";
        public const string IAP_TYPE_ENTITLED = "entitled";
        public const string IAP_TYPE_SUBSCRIPTION = "subscription";

        /// <summary>
        /// Purchase.ItemType value that marks a subscription; on Amazon it means the Sku must be
        /// matched through parent_id_amazon instead of the iap key.
        /// </summary>
        public const string ITEM_TYPE_SUBS = "subs";

        /// <summary>
        /// Field names inside each product entry. var_name is the item granted through AY_ItemMgr;
        /// parent_id_amazon holds the Sku that Amazon reports for a subscription.
        /// </summary>
        public const string KEY_IAP_TYPE = "iap_type";
        public const string KEY_ITEM_ID = "var_name";
        public const string KEY_PARENT_ID_AMAZON = "parent_id_amazon";
        public const string KEY_SUBSCRIPTION_PERIOD = "subscription_period";

        /// <summary>
        /// When set, Purchase shows the simulator dialog instead of calling the store, and Restore
        /// grants entitlements from a dialog as well.
        /// </summary>
        public static bool isTestMode = false;

        /// <summary>
        /// These three hold the purchase in flight. Purchase sets them, and the OpenIAB failure and
        /// Amazon success handlers read them, because those events do not carry the caller's
        /// callback or payload.
        /// </summary>
        private static Action<int> callbackPurchase;
        private static string purchasingIapKey;
        private static string purchasingDeveloperPayload;

        /// <summary>
        /// Set by UpdatePrice and cleared by both query result handlers. Every coroutine here waits
        /// on it with WaitWhile, so if neither handler runs the waiting coroutine stays suspended.
        /// </summary>
        private static bool updatingPrice = false; // if client is querying iap information
        /// <summary>
        /// True from the moment a purchase starts until its success or failure handler or a
        /// simulator button ends it; while it is true, new Purchase calls are queued.
        /// </summary>
        private static bool purchaseBusying = false;
        /// <summary>
        /// Used only by the iOS restore path, to refuse a second restore while restoreTransactions
        /// is still running.
        /// </summary>
        private static bool restoreBusying = false;
        /// <summary>
        /// The iOS restore callback, held until OnRestoreSucceeded or OnRestoreFailed calls it and
        /// clears it.
        /// </summary>
        private static Action<int> callbackRestore = null;
        /// <summary>
        /// The product table parsed from resources, with one entry per iap key. Most lookups index
        /// it without a null check.
        /// </summary>
        private static JSONNode jsonNodeIAP = null;
        private static string IAPFilePath = "Data/iap";

        private static bool verifyReceiptProcessing = false;

        /// <summary>
        /// JSON array of {purchase_time, iap_key} records for purchases that have already been
        /// granted; read in Init and rewritten whole by AddPurchaseDelivered.
        /// </summary>
        private const string deliveredIAPPath = "/delivered_iap.jsn";
        private static JSONNode deliveredIAPJson = null;
        /// <summary>
        /// Store data per Sku (localized_price, price, description), refreshed by each successful
        /// inventory query; GetIapData prefers it over the table.
        /// </summary>
        private static JSONNode iapUpdateDatas = null;

        public static void Init()
        {
            // IapPurchaseVerifyGoogle reloads this key if it is still empty when verification
            // runs.
            googlePublicKey = AY_Data.GetString("appcfg", "google_key");

            jsonNodeIAP = JSONNode.Parse(AY_File.ReadFromResources(IAPFilePath));

            iapUpdateDatas = AY_Data.GetJsonNode(logTag);
            AY_DebugForAY.Log(logTag, "AY_IAPMgr: iapUpdateDatas\n" + iapUpdateDatas.ToString());

            var jsonString = AY_File.ReadFromFile(deliveredIAPPath);
            deliveredIAPJson = AY_Utils.GetJsonArray(jsonString);
            
            // In the editor, setup stops once the data is loaded: no event handlers, no billing
            // and isInitialized stays false, so Restore falls back to its simulator and
            // RestAllUnConsumableProduct returns at once.
            if(AY_Utils.isEditor()) return;

            // Creates a scene object carrying OpenIABEventManager when the lookup finds none; that
            // component raises the events hooked up in AddEvent.
            if(GameObject.Find(typeof(OpenIABEventManager).ToString()) == null)
            {
                new GameObject("OpenIABEventManager", typeof(OpenIABEventManager));
            }

            // The handlers must be attached before InitOpenIAB, or its billing-supported or
            // billing-not-supported result could arrive with no listener. MapSku also sets
            // productIdField, which later lookups use.
            AddEvent();

            MapSku();

            InitOpenIAB();

            // On resume on Google Play, setup is retried if an earlier attempt failed. For
            // example, a launch with no account ends in OnBillingNotSupported, which clears
            // setupBusying and leaves isBillingAvailable false; after an account is added and the
            // app resumes, this calls InitOpenIAB again.
            Action<bool> sceneOnPause = (bool pauseStatus)=>{
                if(!pauseStatus)
                {
                    if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
                    {
                        if(!setupBusying && !isBillingAvailable)
                        {
                            InitOpenIAB();
                        }
                    }
                }
            };
            AY_Helper.AddOnSystem(sceneOnPause);

            // The second resume hook refreshes inventory when the last successful query is more
            // than 600 seconds old.
            AY_Helper.AddOnSystem(OnSystemCall);

            isInitialized = true;
        }

        public static bool IsPurchaseBusying(){
            return purchaseBusying;
        }

        /// <summary>
        /// Number of purchase requests queued behind the one in flight.
        /// </summary>
        public static int RestPurchaseCount(){
            return purchaseProductList.Count;
        }

        /// <summary>
        /// Returns null before Init has loaded the table; otherwise every iap key in it.
        /// </summary>
        public static IEnumerable<string> GetAllIapKeys()
        {
            if(jsonNodeIAP == null) return null;

            return jsonNodeIAP.Keys;
        }

        public static string GetIapType(string iapKey)
        {
            // A missing entry or field comes back as an empty string, which falls through to
            // consumable.
            string ret = GetIapConstData(iapKey, KEY_IAP_TYPE);
            if(string.IsNullOrEmpty(ret))
            {
                ret = IAP_TYPE_CONSUMABLE;
            }

            return ret;
        }

        /// <summary>
        /// Amazon reports a subscription under a Sku equal to some entry's parent_id_amazon, not
        /// under the iap key. So if entry "vip" has parent_id_amazon "p1", a purchase with Sku "p1"
        /// and ItemType "subs" takes vip's type.
        /// </summary>
        public static string GetIapType(Purchase p)
        {
            string ret = string.Empty;
            if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON 
                               && p.ItemType == ITEM_TYPE_SUBS)
            {
                ret = FindIapValueAccordPair(KEY_PARENT_ID_AMAZON, p.Sku, KEY_IAP_TYPE);                
            }
            else
            {
                ret = GetIapConstData(p.Sku, KEY_IAP_TYPE);              
            }

            if(string.IsNullOrEmpty(ret))
            {
                ret = IAP_TYPE_CONSUMABLE;
            }

            return ret;
        }

        /// <summary>
        /// A linear scan in key order. It returns destKey from the first entry whose accordKey
        /// equals accordValue and that has destKey, and an empty string when no entry qualifies.
        /// </summary>
        public static string FindIapValueAccordPair(string accordKey, string accordValue, string destKey)
        {
            foreach(string iapKey in jsonNodeIAP.Keys){
                if(jsonNodeIAP[iapKey][accordKey] != null
                   && jsonNodeIAP[iapKey][accordKey].Value == accordValue
                   && jsonNodeIAP[iapKey][destKey] != null){
                    return jsonNodeIAP[iapKey][destKey].Value;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// With a category it returns that field's string value; without one it returns the whole
        /// entry serialized as JSON. When nothing is found it returns an empty string.
        /// </summary>
        public static string GetIapConstData(string iapKey, string category = null)
        {
            string ret = string.Empty;
            if(category != null)
            {
                if(jsonNodeIAP != null && jsonNodeIAP[iapKey][category] != null)
                {
                    ret = jsonNodeIAP[iapKey][category].Value;
                }
            }
            else
            {
                if(jsonNodeIAP != null && jsonNodeIAP[iapKey] != null)
                {
                    ret = jsonNodeIAP[iapKey].ToString();
                }
            }
            return ret;
        }

        /// <summary>
        /// Store data from the last query overrides the table, so a queried "price" wins over a
        /// configured one. It returns null when neither source has the field.
        /// </summary>
        public static string GetIapData(string iapKey, string category)
        {
            if(iapUpdateDatas != null && iapUpdateDatas[iapKey][category] != null)
            {
                return iapUpdateDatas[iapKey][category].Value;
            }
            else if(jsonNodeIAP[iapKey][category] != null)
            {
                return jsonNodeIAP[iapKey][category].Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// var_name and var_value (below) give the item and the amount that Deliver grants.
        /// </summary>
        private static string GetIapVarName(string iapKey)
        {
            return jsonNodeIAP[iapKey][KEY_ITEM_ID].Value;
        }

        private static int GetIapVarValue(string iapKey)
        {
            return jsonNodeIAP[iapKey]["var_value"].AsInt;
        }

        /// <summary>
        /// Starts an asynchronous query over all keys. When a query is already running or billing
        /// is not ready it returns without setting updatingPrice, so a coroutine waiting right
        /// after this call resumes at once with whatever inventory is already cached.
        /// </summary>
        public static void UpdatePrice()
        {
            AY_DebugForAY.Log(logTag, "AY_Iap UpdatePrice");
            if(updatingPrice || !isBillingAvailable)
            {
                AY_DebugForAY.LogError(logTag, "AY_Iap previous update_price isn't finished. isBillingAwaiable: " + isBillingAvailable);
                return;
            }

            // Set before the query starts, so that callers' WaitWhile blocks until
            // OnQueryInventorySucceeded or OnQueryInventoryFailed clears it.
            updatingPrice = true;

            // Passes iap keys, not store ids; MapSku has already told OpenIAB which store id each
            // key stands for.
            OpenIAB.queryInventory(jsonNodeIAP.Keys.ToArray());
        }

        public static void Purchase(string iapKey, Action<int> callback, string developerPayload = "")
        {
            if(isTestMode){
                PurchaseSimulator(iapKey, callback, developerPayload);
                return;
            }

            // A busy manager queues the key and callback. CheckPurchaseList later replays the
            // request with an empty developer payload.
            if(purchaseBusying)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap Previous purchase isn't finished.");
                purchaseProductList.Add(new PurchaseProduct(iapKey, callback));
                return;
            }

            AY_DebugForAY.Log(logTag, "AY_Iap Purchase: " + iapKey);
            purchaseBusying = true;

            // Passes 60 to AY_AdsUtils.SkipInterstitial when a real store purchase starts.
            AY_AdsUtils.SkipInterstitial(60);

            // Saved for the event handlers, which receive only the store's Purchase or an error.
            purchasingIapKey = iapKey;
            purchasingDeveloperPayload = developerPayload;
            callbackPurchase = callback;

            AY_GTA.TrackeventIapBegin(iapKey, GetItemInfo(iapKey), "purchase", developerPayload);

            // Subscriptions go through purchaseSubscription; consumable and entitled products go
            // through purchaseProduct.
            if(GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION)
            {
                OpenIAB.purchaseSubscription(iapKey);
            }
            else
            {
                OpenIAB.purchaseProduct(iapKey);
            }
        }

        /// <summary>
        /// Uses the same busy flag and queue as the real flow. Each dialog button calls the
        /// callback once, logs the end of the purchase, clears the busy flag and starts the next
        /// queued request.
        /// </summary>
        private static void PurchaseSimulator(string iapKey, Action<int> callback, string developerPayload = "")
        {
            if(purchaseBusying)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap Previous purchase isn't finished.");
                purchaseProductList.Add(new PurchaseProduct(iapKey, callback));
                return;
            }

            AY_DebugForAY.Log(logTag, "AY_Iap Purchase: " + iapKey);
            purchaseBusying = true;

            purchasingIapKey = iapKey;
            callbackPurchase = callback;

            AY_GTA.TrackeventIapBegin(iapKey, GetItemInfo(iapKey), "purchase", developerPayload);

            Action clickTrue = ()=>{        
                // Success grants the item as a purchase, not a restore. It does not touch the
                // delivered-purchase file.
                Deliver(iapKey, false);
                if(callbackPurchase != null)
                {
                    callbackPurchase(PURCHASE_RESULT_SUCCESSED);
                    callbackPurchase = null;
                }

                AY_GTA.TrackeventIapEnd(iapKey, GetItemInfo(iapKey), 0, "purchase", "simulator click true", developerPayload, string.Empty);
                purchaseBusying = false;
                CheckPurchaseList();
            };

            Action clickFalse = ()=>{
                if(callbackPurchase != null)
                {
                    callbackPurchase(PURCHASE_RESULT_FAILED);
                    callbackPurchase = null;
                }

                AY_GTA.TrackeventIapEnd(iapKey, GetItemInfo(iapKey), 0, "purchase", string.Empty, "simulator click false", developerPayload);
                purchaseBusying = false;
                CheckPurchaseList();

            };

            Action clickCancel = ()=>{
                if(callbackPurchase != null)
                {
                    callbackPurchase(PURCHASE_RESULT_CANCELED);
                    callbackPurchase = null;
                }

                AY_GTA.TrackeventIapEnd(iapKey, GetItemInfo(iapKey), 0, "purchase", string.Empty, "simulator click cancel", developerPayload);
                purchaseBusying = false;
                CheckPurchaseList();
            };

            AY_Utils.OpenAlertDialog("Purchase simulator", "purchase " + iapKey, 
                                     "Success", "Fail", "Cancel",
                                     clickTrue, clickFalse, clickCancel);
        }

        /// <summary>
        /// Consumes every purchase in the cached inventory so the store lets each be bought again.
        /// It does nothing before Init, before the first successful query, or on stores other than
        /// Google Play.
        /// </summary>
        public static void RestAllUnConsumableProduct(){
            if(!isInitialized) return;

            if(inventory == null) return;

            if(AY_Utils.GetTargetType() != AY_Utils.TARGET_TYPE_ANDROID_GOOGLE) return;

            foreach(Purchase p in inventory.GetAllPurchases()){
                OpenIAB.consumeProduct(p);
            }
        }

        public static void Restore(Action<int> callback)
        {
            // The simulator grants every entitled product in the table. Deliver skips any the
            // player already holds.
            if(isTestMode || AY_Utils.isEditor())
            {
                AY_Utils.OpenAlertDialog("Restore simulator", "Restore all unconsumable products? ", 
                                         "Success", "Failed", 
                                         ()=>{
                    if(jsonNodeIAP != null)
                    {
                        foreach(string iapKey in jsonNodeIAP.Keys){
                            if(GetIapType(iapKey) == IAP_TYPE_ENTITLED)
                            {
                                Deliver(iapKey, true);
                            }
                        }
                    }

                    if(callback != null)
                    {
                        callback(ENTITLED_RESTORE_SUCCESSED);
                    }            
                }, 
                ()=>{
                    if(callback != null)
                    {
                        callback(ENTITLED_RESTORE_FAILED);
                    }
                });
            }
            else
            {
                // iOS replays past transactions through OnTransactionRestored; other stores
                // restore from the queried inventory.
                if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_IOS)
                {
                    RestoreForIOS(callback);
                }
                else
                {         
                    RestoreFromQueryInventory(callback);
                }

                AY_AdsUtils.SkipInterstitial(60);
            }
        }

        private static void ConsumeProduct(Purchase purchase)
        {
            OpenIAB.consumeProduct(purchase);
        }

        /// <summary>
        /// A restore that is already running makes this call fail at once. Otherwise the counter is
        /// reset so that OnTransactionRestored can count what it grants.
        /// </summary>
        private static void RestoreForIOS(Action<int> callback)
        {
            if(restoreBusying)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap Previous restore isn't finished.");
                callback(ENTITLED_RESTORE_FAILED);
                return;
            }

            AY_DebugForAY.Log(logTag, "AY_Iap Restore");
            restoreBusying = true;
            restoreItemCount = 0;
            callbackRestore = callback;

            OpenIAB.restoreTransactions();

            AY_GTA.TrackeventIapRestoreBegin();
        }

        private static void RestoreFromQueryInventory(Action<int> callback)
        {
            AY_Helper.GetInstance().StartCoroutine(QueryInventoryForRestore(callback));
        }

        /// <summary>
        /// If no inventory is cached, a query runs first and the coroutine waits for it. It then
        /// counts entitled purchases that Deliver actually granted: with two entitled purchases,
        /// one already held, the count is 1 and the result is SUCCESSED; with both held it is 0 and
        /// the result is NOTHING.
        /// </summary>
        private static IEnumerator QueryInventoryForRestore(Action<int> callback)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap RestoreFromQueryInventory");
            AY_GTA.TrackeventIapRestoreBegin();

            int restoreResultStatus = ENTITLED_RESTORE_FAILED;

            if(inventory == null)
            {
                UpdatePrice();
                AY_GTA.TrackeventIapUpdate();
                yield return new WaitWhile(()=>updatingPrice); //wait util update_price be finised
            }

            if(inventory != null)
            {
                restoreItemCount = 0;
                foreach(Purchase p in inventory.GetAllPurchases()){
                    string iapKey = p.Sku;
                    if(GetIapType(p) == IAP_TYPE_ENTITLED && Deliver(iapKey, true)){
                        restoreItemCount++;
                    }
                }
                if(restoreItemCount <= 0)
                {
                    restoreResultStatus = ENTITLED_RESTORE_NOTHING;
                }
                else
                {
                    restoreResultStatus = ENTITLED_RESTORE_SUCCESSED;
                }
            }
            else
            {
                // There is still no inventory after the query. With billing up this is a plain
                // failure; with billing never set up it is ACCOUNT_ERROR, which
                // NotificationRestoreResult turns into an add-account prompt.
                if(isBillingAvailable)
                {
                    restoreResultStatus = ENTITLED_RESTORE_FAILED;
                }
                else
                {
                    restoreResultStatus = ENTITLED_RESTORE_ACCOUNT_ERROR;
                }                
            }

            // Reports to the caller, shows the result dialog and logs the end of the restore, in
            // that order.
            callback(restoreResultStatus);
            NotificationRestoreResult(restoreResultStatus);
            AY_GTA.TrackeventIapRestoreEnd(restoreResultStatus == ENTITLED_RESTORE_SUCCESSED, restoreResultStatus.ToString());
        }

        private static void OnSystemCall(bool pauseStatus)
        {
            if(pauseStatus)
            {

            }
            else
            {
                // The busy flags are checked now and again after the 0.5 delay, since a purchase
                // or query may start in between. The query runs when no update time is stored or
                // the last one is over 600 seconds old: stored 12:00:00 and resumed 12:11:00 gives
                // 660 > 600, so it queries.
                if(!purchaseBusying && !updatingPrice)
                {
                    Action queryAction = ()=>{
                        if(!purchaseBusying && !updatingPrice)
                        {                        
                            string updateTime = AY_Data.GetString("sys", "iap_update_time");
                            // The time is written with DateTime.UtcNow.ToString() and parsed back
                            // with DateTime.Parse, so both sides use the current culture's format.
                            if(string.IsNullOrEmpty(updateTime) 
                               || (DateTime.UtcNow - DateTime.Parse(updateTime)).TotalSeconds > 600)
                            {
                                QueryInventoryForStart();
                            }

                        }
                    };
                    AY_Helper.PerformWithDelay(0.5f, queryAction);
                }
            }
        }

        /// <summary>
        /// Applies the remove-ads attachment first for any type. It grants var_value of var_name
        /// for a consumable every time, and for an entitled product only while the player holds
        /// none. It returns true only when it granted something; subscriptions and entitlements
        /// already held return false.
        /// </summary>
        private static bool Deliver(string iapKey, bool isRestore)
        {
            DeliverAttachment(iapKey);

            string itemType = GetIapType(iapKey);
            if((itemType == IAP_TYPE_ENTITLED && AY_ItemMgr.GetItemCount(GetIapVarName(iapKey)) <= 0) 
               || itemType == IAP_TYPE_CONSUMABLE)
            {
                JSONNode info = JSONNode.Parse("{}");
                // The grant carries the iap key, and its source tells AY_ItemMgr whether it came
                // from a restore or a purchase.
                info["iap_key"] = iapKey;
                AY_ItemMgr.ReceiveItem(GetIapVarName(iapKey), GetIapVarValue(iapKey), null, isRestore? AY_ItemMgr.GET_ITEM_SOURCE_RESTORE : AY_ItemMgr.GET_ITEM_SOURCE_PURCHASE, info);
                return true;
            }

            return false;
        }

        /// <summary>
        /// An entry with is_removeads equal to 1 sets the persisted sys flag, if it is not already
        /// set, and hides the banner on every delivery.
        /// </summary>
        private static void DeliverAttachment(string iapKey)
        {
            if(jsonNodeIAP[iapKey]["is_removeads"] != null
               && jsonNodeIAP[iapKey]["is_removeads"].AsInt == 1)
            {
                if(AY_Data.GetInt("sys", "is_removeads", 0) != 1)
                {
                    AY_Data.SetInt("sys", "is_removeads", 1);
                }
                AY_AdsUtils.HideADBanner();
            }          
        }

        /// <summary>
        /// A record matches only when both the purchase time string and the key are equal. Callers
        /// pass PurchaseTime.ToString(), so the stored format must stay the same.
        /// </summary>
        private static bool IsPurchaseDelivered(string purchaseTime, string iapKey)
        {
            if(deliveredIAPJson == null || deliveredIAPJson.Count <= 0) return false;

            foreach(JSONNode j in deliveredIAPJson.Childs)
            {
                if(j["purchase_time"].Value == purchaseTime
                   && j["iap_key"].Value == iapKey)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reloads the list from the file if it is missing, then appends one record and rewrites
        /// the whole file. A null argument is stored as an empty string.
        /// </summary>
        private static void AddPurchaseDelivered(string purchaseTime, string iapKey)
        {
            if(deliveredIAPJson == null)
            {
                var jsonString = AY_File.ReadFromFile(deliveredIAPPath);
                deliveredIAPJson = AY_Utils.GetJsonArray(jsonString);
            }

            JSONNode newItem = JSONNode.Parse("{}");
            newItem["purchase_time"] = (purchaseTime == null? string.Empty : purchaseTime);
            newItem["iap_key"] = (iapKey == null? string.Empty : iapKey);

            deliveredIAPJson.Add(newItem);
            AY_File.WriteToFile(deliveredIAPPath, deliveredIAPJson.ToString());
        }

        /// <summary>
        /// Returns the first key whose field equals value, or an empty string when none does. It is
        /// used with iap_id_apple to turn an App Store product id back into a key.
        /// </summary>
        private static string GetiapKeyFromKey(string key, string value)
        {
            string ret = string.Empty;
            foreach(string iapKey in jsonNodeIAP.Keys){
                if(jsonNodeIAP[iapKey][key] != null 
                   && jsonNodeIAP[iapKey][key].Value == value){
                    return iapKey;
                }
            }
            return ret;
        }

        /// <summary>
        /// Callers clear purchaseBusying before this, so Purchase starts the head request straight
        /// away, and RemoveAt(0) then drops that same entry: a queue [A, B] starts A and leaves
        /// [B].
        /// </summary>
        private static void CheckPurchaseList(){
            if(purchaseProductList != null && purchaseProductList.Count > 0){
                Purchase(purchaseProductList[0].iapKey, purchaseProductList[0].callback, string.Empty);
                purchaseProductList.RemoveAt(0);
            }
        }

        /// <summary>
        /// Billing is ready: setup is no longer pending, UpdatePrice may now query, and the startup
        /// pass grants any purchases left undelivered.
        /// </summary>
        private static void OnBillingSupported()
        {
            setupBusying = false;
            isBillingAvailable = true;
            QueryInventoryForStart();
            AY_DebugForAY.Log(logTag, "AY_Iap OnBillingSupported");
        }

        /// <summary>
        /// Offers to open the Android add-account screen; Cancel does nothing.
        /// </summary>
        private static void GotoAddGoogleAccount()
        {
            Action clickOK = ()=>{
                AY_Android.GotoAddGoogleAccount();
            };

            AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.GoogleAddAccountTitle, 
                                    AY_LocalizationForAY.localizationInfo.GoogleAddAccountMsg,
                                    AY_LocalizationForAY.localizationInfo.GoogleAddAccountLogin, 
                                    AY_LocalizationForAY.localizationInfo.BtnCancel,
                                    clickOK, null);
        }

        private static void QueryInventoryForStart()
        {
            AY_Helper.GetInstance().StartCoroutine(QueryInventoryForStartEnumerator());
        }

        /// <summary>
        /// Refreshes inventory first; if the query fails or is skipped, the inventory cached
        /// earlier (possibly null) is used.
        /// </summary>
        private static IEnumerator QueryInventoryForStartEnumerator(){

            UpdatePrice();

            yield return new WaitWhile(()=>updatingPrice);

            // Deliver the consumable and removable IAPs which have been purchased, but not delivered
            if(inventory != null)
            {
                // Consume non-consumable products on the amazon app store
                if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                {
                    // Amazon purchases that are not consumable are consumed here as well.
                    foreach(Purchase p in inventory.GetAllPurchases()){
                        if(GetIapType(p) != IAP_TYPE_CONSUMABLE){
                            ConsumeProduct(p);
                        }
                    }
                }

                int consumableCount = 0;

                if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE || AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                {
                    List<Purchase> consumableProduct = new List<Purchase>();
                    // Only consumables are regranted here; entitlements are restored through
                    // Restore and subscriptions are rebuilt by the query handler.
                    foreach(Purchase p in inventory.GetAllPurchases()){
                        string iapType = GetIapType(p);
                        if(iapType == IAP_TYPE_CONSUMABLE)
                        {
                            consumableProduct.Add(p);
                        }
                    }

                    // Sorted by PurchaseTime(accending)
                    consumableProduct.Sort((Purchase x, Purchase y) => {
                        return x.PurchaseTime.CompareTo(y.PurchaseTime);
                    });

                    foreach(Purchase p in consumableProduct){
                        // This covers a consumable bought but never consumed, such as when the app
                        // closed first. With no delivery record it is granted as a restore and
                        // recorded; with a record it was granted earlier and is only consumed.
                        if(!IsPurchaseDelivered(p.PurchaseTime.ToString(), p.Sku))
                        {
                            consumableCount ++;
                            Deliver(p.Sku, true);
                            AddPurchaseDelivered(p.PurchaseTime.ToString(), p.Sku);

                            string iapInform = string.Empty;
                            if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
                            {
                                iapInform = p.OriginalJson;
                            }
                            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                            {
                                iapInform = p.Serialize();
                            }

                            AY_GTA.TrackeventIapRestoreDone(p.Sku, true, true, iapInform);
                        }
                        // Every consumable is consumed whether it was just granted or granted
                        // earlier, so the store allows it to be bought again.
                        ConsumeProduct(p);
                    }
                }

                // One dialog tells the player that items arrived, however many were granted.
                if(consumableCount > 0)
                {
                    AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.PurchaseArriveTitle, 
                                             AY_LocalizationForAY.localizationInfo.PurchaseArriveMsg, 
                                             AY_LocalizationForAY.localizationInfo.BtnOK);
                }
            }
        }

        /// <summary>
        /// Clearing setupBusying lets the resume hook retry setup on Google Play;
        /// isBillingAvailable keeps its value.
        /// </summary>
        private static void OnBillingNotSupported(string error)
        {
            setupBusying = false;
            AY_DebugForAY.Log(logTag, "AY_Iap OnBillingNotSupported: " + error);
        }

        /// <summary>
        /// The parameter hides the static field, hence the qualified assignment below.
        /// </summary>
        private static void OnQueryInventorySucceeded(Inventory inventory)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap Query inventory succeeded: " + inventory);
            AY_IAPMgr.inventory = inventory;

            // Save the store's prices and descriptions
            foreach(SkuDetails sku in inventory.GetAllAvailableSkus()){
                // Each available Sku's entry is replaced whole; localized_price is stored only
                // when the store gave one.
                iapUpdateDatas[sku.Sku] = JSONNode.Parse("{}");
                if(sku.Price != null)
                {
                    iapUpdateDatas[sku.Sku]["localized_price"] = sku.Price;
                }
                iapUpdateDatas[sku.Sku]["price"] = sku.PriceValue;
                iapUpdateDatas[sku.Sku]["description"] = sku.Description;
            }
            AY_Data.SetJsonNode(logTag, iapUpdateDatas, true);
            // This timestamp drives the 600-second throttle in OnSystemCall.
            AY_Data.SetString("sys", "iap_update_time", DateTime.UtcNow.ToString(), true);

            // Check all subscription item
            JSONNode allSubscriptionItem = JSONNode.Parse("{}");
            foreach(Purchase p in inventory.GetAllPurchases()){
                string iapType = GetIapType(p);
                if(iapType == IAP_TYPE_SUBSCRIPTION)
                {
                    string itemName = string.Empty;
                    if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                    {
                        itemName = FindIapValueAccordPair(KEY_PARENT_ID_AMAZON, p.Sku, KEY_ITEM_ID);
                    }
                    else
                    {
                        itemName = GetIapConstData(p.Sku, KEY_ITEM_ID);
                    }

                    if(!string.IsNullOrEmpty(itemName))
                    {
                        if(allSubscriptionItem[itemName]["validity_periods"] == null)
                        {
                            allSubscriptionItem[itemName]["validity_periods"] = JSONNode.Parse("[]");
                        }

                        JSONNode vp = JSONNode.Parse("{}");
                        // The (int) cast of the long quotient wraps for second values above
                        // Int32.MaxValue.
                        vp["purchase_time"].AsInt = (int)(p.PurchaseTime / 1000);
                        vp["expired_time"].AsInt = (int)(p.CancelTime / 1000);

                        allSubscriptionItem[itemName]["validity_periods"].Add(vp);
                    }
                }
            }
            // Replaces the whole subscription set, so a subscription that no longer appears in
            // inventory is dropped.
            AY_ItemMgr.SetAllSubscriptionItem(allSubscriptionItem);

            // Cleared last, so coroutines waiting on it see the new inventory, prices and
            // subscriptions.
            updatingPrice = false;
        }

        private static void OnQueryInventoryFailed(string error)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnQueryInventoryFailed: " + error);
            // Clearing the flag releases waiting coroutines; inventory keeps its earlier value,
            // which may be null.
            updatingPrice = false;
        }

        private static void OnPurchaseSucceeded(Purchase purchase)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnPurchaseSucceeded: " + purchase.Serialize());

            // Google purchases are signature-checked before anything is granted; Amazon purchases
            // are granted directly.
            if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
            {
                OnPurchaseSucceededGoogle(purchase, callbackPurchase);
            }
            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
            {
                OnPurchaseSucceededAmazon(purchase, callbackPurchase);
            }

            // The Google handler has already taken the callback as a parameter, so clearing the
            // field here does not stop it from reporting.
            purchaseBusying = false;
            callbackPurchase = null;

            CheckPurchaseList();
        }

        /// <summary>
        /// IapPurchaseVerifyGoogle calls its callback before it returns, so the item is granted or
        /// the failure reported before the consume and record steps that follow.
        /// </summary>
        private static void OnPurchaseSucceededGoogle(Purchase purchase, Action<int> action)
        {
            string iapKey = purchase.Sku;

            Action<bool> verifyCallback = (bool isSuccess)=>{
                if(isSuccess)
                {
                    // A subscription adds a validity period that starts at the purchase time with
                    // expired_time 0, and applies only the attachment, not the item grant.
                    if(GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION)   //订阅类型
                    {
                        string itemname = GetIapConstData(iapKey, KEY_ITEM_ID);
                        JSONNode vp = JSONNode.Parse("{}");
                        vp["purchase_time"].AsInt = (int)(purchase.PurchaseTime / 1000);
                        vp["expired_time"].AsInt = 0;
                        AY_ItemMgr.AddSubScriptionItemValidity(itemname, vp);
                        DeliverAttachment(iapKey);
                    }
                    else
                    {
                        Deliver(iapKey, false);
                    }

                    if(action != null)
                    {
                        action(PURCHASE_RESULT_SUCCESSED);
                    }

                    AY_GTA.TrackeventIapEnd(iapKey, GetItemInfo(iapKey), 1, "purchase", purchase.OriginalJson, string.Empty, purchasingDeveloperPayload);
                }
                else
                {
                    if(action != null)
                    {
                        action(PURCHASE_RESULT_FAILED);
                    }

                    // The failure log uses the table entry of purchasingIapKey, so that key must
                    // exist in the table.
                    AY_GTA.TrackeventIapEnd(iapKey, GetItemInfo(iapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), "verify failed", purchasingDeveloperPayload);
                }             
            };

            IapPurchaseVerifyGoogle(purchase, verifyCallback);

            // Consumables are consumed whatever the verification result.
            if(GetIapType(purchase.Sku) == IAP_TYPE_CONSUMABLE)
            {
                ConsumeProduct(purchase);
            }

            // The purchase is recorded whatever the verification result, so the startup pass will
            // not grant it again.
            if(!IsPurchaseDelivered(purchase.PurchaseTime.ToString(), iapKey))
            {
                AddPurchaseDelivered(purchase.PurchaseTime.ToString(), iapKey);
            }
        }

        // Deliver by yourself. OnePf just to return the purchase result
        private static void OnPurchaseSucceededAmazon(Purchase purchase, Action<int> action)
        {
            // Uses the key saved by Purchase, because an Amazon subscription Sku is a parent id,
            // not an iap key.
            string iapKey = purchasingIapKey;

            // Deliver item
            if(GetIapType(iapKey) == IAP_TYPE_SUBSCRIPTION)   //订阅类型
            {
                string itemname = GetIapConstData(iapKey, KEY_ITEM_ID);
                JSONNode vp = JSONNode.Parse("{}");
                vp["purchase_time"].AsInt = (int)(purchase.PurchaseTime / 1000);
                vp["expired_time"].AsInt = 0;
                AY_ItemMgr.AddSubScriptionItemValidity(itemname, vp);
                DeliverAttachment(iapKey);
            }
            else
            {
                // Only non-subscription deliveries are recorded, and every Amazon purchase is
                // consumed below, subscriptions included.
                Deliver(iapKey, false);
                AddPurchaseDelivered(purchase.PurchaseTime.ToString(), iapKey);
            }

            ConsumeProduct(purchase);

            if(action != null)
            {
                action(PURCHASE_RESULT_SUCCESSED);
            } 

            AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(iapKey), 1, "purchase", purchase.OriginalJson, string.Empty, purchasingDeveloperPayload);
        }

        private static void OnPurchaseFailed(int errorCode, string errorMessage)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnPurchaseFailed: " + errorCode + " " + errorMessage);

            // Each store signals a cancel differently: iOS by "cancel" anywhere in the message,
            // Google by -1005 and Amazon by 6.
            if((AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_IOS
                   && errorMessage.ToLower().Contains("cancel"))
                || (AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE
                   && errorCode == -1005)
                || (AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON
                   && errorCode == 6))
            {
                // User cancelled purchase
                if(callbackPurchase != null)
                {
                    callbackPurchase(PURCHASE_RESULT_CANCELED);
                    callbackPurchase = null;
                }

                AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
            }
            else
            {
                // The item is already owned
                if((AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE || AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                    && errorCode == 7)
                {
                    // A consumable still owned means an earlier one was never consumed. The
                    // purchase fails, and QueryInventoryForConsume clears purchases already
                    // granted so that a retry can go through.
                    if(GetIapType(purchasingIapKey) == IAP_TYPE_CONSUMABLE)
                    {
                        if(callbackPurchase != null)
                        {
                            callbackPurchase(PURCHASE_RESULT_FAILED);
                            callbackPurchase = null;
                        }
                        AY_Helper.GetInstance().StartCoroutine(QueryInventoryForConsume());

                        AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
                    }
                    else
                    {
                        // The dialog callbacks read purchasingIapKey and callbackPurchase when a
                        // button is clicked, not when the dialog opens; the busy flag is cleared
                        // below before the player answers.
                        Action clickOK = ()=>{
                            Deliver(purchasingIapKey, true);
                            // The success callback runs only when the player dismisses the arrival
                            // dialog.
                            AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.FreePurchaseArriveTitle, 
                                                    AY_LocalizationForAY.localizationInfo.FreePurchaseArriveMsg, 
                                                    AY_LocalizationForAY.localizationInfo.BtnOK,
                                                    ()=>{
                                if(callbackPurchase != null)
                                {
                                    callbackPurchase(PURCHASE_RESULT_SUCCESSED);
                                    callbackPurchase = null;
                                }
                            });

                            AY_GTA.TrackeventIapRestoreDone(purchasingIapKey, false, false, "Item already have");                     
                        };

                        Action clickCancel = ()=>{
                            if(callbackPurchase != null)
                            {
                                callbackPurchase(PURCHASE_RESULT_CANCELED);
                                callbackPurchase = null;
                            }

                            AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
                        };

                        AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.FreePurchaseTitle, 
                                                       AY_LocalizationForAY.localizationInfo.FreePurchaseMsg, 
                                                       AY_LocalizationForAY.localizationInfo.BtnOK, 
                                                       AY_LocalizationForAY.localizationInfo.BtnCancel,
                                                       clickOK, clickCancel);
                    }
                }
                else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE 
                        && errorCode == 3)
                {
                    if(callbackPurchase != null)
                    {
                        callbackPurchase(PURCHASE_RESULT_BILLING_UNAVAILABLE);
                        callbackPurchase = null;
                    }

                    GotoAddGoogleAccount();

                    AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
                }
                else
                {
                    if(callbackPurchase != null)
                    {
                        callbackPurchase(PURCHASE_RESULT_FAILED);
                        callbackPurchase = null;
                    }

                    AY_GTA.TrackeventIapEnd(purchasingIapKey, GetItemInfo(purchasingIapKey), 0, "purchase", jsonNodeIAP[purchasingIapKey].ToString(), errorMessage, purchasingDeveloperPayload);
                }    
            }

            // Runs after every branch, including the dialog branches that are still waiting for
            // the player.
            purchaseBusying = false;
            CheckPurchaseList();

        }

        /// <summary>
        /// Consumes only purchases already recorded as granted, so an undelivered one is left for
        /// the startup pass to grant. On Amazon this applies to every purchase type.
        /// </summary>
        private static IEnumerator QueryInventoryForConsume()
        {
            UpdatePrice();
            yield return new WaitWhile(()=>updatingPrice);

            if(inventory != null)
            {
                foreach(Purchase p in inventory.GetAllPurchases()){
                    if(GetIapType(p) == IAP_TYPE_CONSUMABLE 
                       || AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
                    {
                        if(IsPurchaseDelivered(p.PurchaseTime.ToString(), p.Sku))
                        {
                            ConsumeProduct(p);
                        }
                    }
                }
            }
        }

        private static void OnConsumePurchaseSucceeded(Purchase purchase)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnConsumePurchaseSucceeded: " + purchase);
        }

        private static void OnConsumePurchaseFailed(string error)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnConsumePurchaseFailed: " + error);
        }

        // Deliver entitled products on apple store are all here. (entitlement restore)
        private static void OnTransactionRestored(string sku)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap Transaction restored: " + sku);

            // Maps the App Store product id back to an iap key through iap_id_apple. Only entitled
            // products that Deliver actually grants are counted.
            string iapKey = GetiapKeyFromKey("iap_id_apple", sku);

            if(GetIapType(iapKey) == IAP_TYPE_ENTITLED && Deliver(iapKey, true)){
                restoreItemCount++;

                AY_GTA.TrackeventIapRestoreDone(iapKey, false, false, string.Empty);
            }
        }

        private static void OnRestoreSucceeded()
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnRestoreSucceeded");

            // Zero transactions granted reports NOTHING, yet the log still records the restore as
            // successful.
            int restoreResultStatus = ENTITLED_RESTORE_SUCCESSED;

            if(restoreItemCount <= 0)
            {
                restoreResultStatus = ENTITLED_RESTORE_NOTHING;
            }

            if(callbackRestore != null)
            {
                callbackRestore(restoreResultStatus);
                callbackRestore = null;
            }
            NotificationRestoreResult(restoreResultStatus);

            restoreBusying = false;

            AY_GTA.TrackeventIapRestoreEnd(true, string.Empty);
        }

        private static void OnRestoreFailed(string error)
        {
            AY_DebugForAY.Log(logTag, "AY_Iap OnRestoreFailed: " + error);

            int restoreResultStatus = ENTITLED_RESTORE_FAILED;

            if(callbackRestore != null)
            {
                callbackRestore(restoreResultStatus);
            }
            callbackRestore = null;

             // A failed restore always shows the failure dialog.
             NotificationRestoreResult(restoreResultStatus);
            AY_GTA.TrackeventIapRestoreEnd(false, error);

            restoreBusying = false;
        }

        /// <summary>
        /// When OpenIAB reports that it was torn down during a Google purchase, this waits 0.5 and
        /// settles the purchase from inventory, since no success or failure event may follow.
        /// </summary>
        private static void OnOpenIABDestroyed()
        {
            Action queryAction = ()=>{
                if(purchaseBusying && AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
                {
                    AY_Helper.GetInstance().StartCoroutine(QueryInventoryForPurchase());
                }
            };
            AY_Helper.PerformWithDelay(0.5f, queryAction);
        }

        private static IEnumerator QueryInventoryForPurchase()
        {
            UpdatePrice();
            yield return new WaitWhile(()=>updatingPrice);

            // The purchase may have finished while the query ran, so busy is checked again. A
            // purchase found and not yet recorded goes through the normal success path; anything
            // else fails with -1, which matches none of the special codes and ends in a plain
            // FAILED.
            if(purchaseBusying)
            {
                if(inventory != null)
                {
                    string iapKey = purchasingIapKey;
                    Purchase p = inventory.GetPurchase(iapKey);
                    if(p != null && !IsPurchaseDelivered(p.PurchaseTime.ToString(), p.Sku))
                    {
                        OnPurchaseSucceeded(p);
                    }
                    else
                    {
                        OnPurchaseFailed(-1, "No purchase in inventory!");
                    }
                }
                else
                {
                    OnPurchaseFailed(-1, "Query inventory failed!");
                }
            }
            
        }

        public static void RestoreSubScriptionItems(Action<int> callback)
        {
            AY_Helper.GetInstance().StartCoroutine(RestoreSubScriptionItemsEnumerator(callback));
        }

        /// <summary>
        /// The query rebuilds subscription items in OnQueryInventorySucceeded. Success is reported
        /// whenever any inventory is cached, including one left by an earlier query when this one
        /// was skipped or failed.
        /// </summary>
        private static IEnumerator RestoreSubScriptionItemsEnumerator(Action<int> callback)
        {
            UpdatePrice();
            yield return new WaitWhile(()=>updatingPrice);

            if(callback != null)
            {
                callback((inventory != null) ? SUBSCRIPTION_RESTORE_SUCCESSED : SUBSCRIPTION_RESTORE_FAILED);
            }

            
        }

        /// <summary>
        /// ACCOUNT_ERROR offers the add-account screen. Every other code shows an OK dialog, with
        /// the failure text for any code not listed.
        /// </summary>
        private static void NotificationRestoreResult(int statusCode)
        {
            if(statusCode == ENTITLED_RESTORE_ACCOUNT_ERROR)
            {
                Action clickOK = ()=>{
                    AY_Android.GotoAddGoogleAccount();
                };

                AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.RestoreTitle, 
                                        AY_LocalizationForAY.localizationInfo.RestoreMsgAccountError,
                                        AY_LocalizationForAY.localizationInfo.GoogleAddAccountLogin, 
                                        AY_LocalizationForAY.localizationInfo.BtnCancel,
                                        clickOK, null);
            }
            else
            {
                string msg = AY_LocalizationForAY.localizationInfo.RestoreMsgFail;
                if(statusCode == ENTITLED_RESTORE_SUCCESSED)
                    msg = AY_LocalizationForAY.localizationInfo.RestoreMsgSuccess;
                else if(statusCode == ENTITLED_RESTORE_FAILED)
                    msg = AY_LocalizationForAY.localizationInfo.RestoreMsgFail;
                else if(statusCode == ENTITLED_RESTORE_NOTHING)
                    msg = AY_LocalizationForAY.localizationInfo.RestoreMsgNothing;

                AY_Utils.OpenAlertDialog(AY_LocalizationForAY.localizationInfo.RestoreTitle, msg, AY_LocalizationForAY.localizationInfo.BtnOK);
            }
        }

        /// <summary>
        /// Set only at the end of Init on a device; the editor path returns before reaching it.
        /// </summary>
        private static bool isInitialized = false;

        /// <summary>
        /// Set only by OnBillingSupported; UpdatePrice refuses to query until then.
        /// </summary>
        private static bool isBillingAvailable = false;     // If in play google server
        /// <summary>
        /// Blocks overlapping InitOpenIAB calls; both setup result handlers clear it.
        /// </summary>
        private static bool setupBusying = false;
        private static Options options = null;
        /// <summary>
        /// The inventory from the last successful query; null until the first one succeeds.
        /// </summary>
        private static Inventory inventory = null;
        /// <summary>
        /// First-in, first-out queue of Purchase requests made while another was in flight.
        /// </summary>
        private static List<PurchaseProduct> purchaseProductList = new List<PurchaseProduct>();
        /// <summary>
        /// Table field with this store's product id, chosen in MapSku; used for SKU mapping,
        /// reverse lookups and the iOS receipt check.
        /// </summary>
        private static string productIdField = string.Empty;
        /// <summary>
        /// Count of items granted during the current restore, reset when a restore starts.
        /// </summary>
        private static int restoreItemCount = 0;
        private static string googlePublicKey = string.Empty;

        /// <summary>
        /// Each += adds another handler, so calling this a second time would run every handler
        /// twice per event.
        /// </summary>
        private static void AddEvent()
        {
            // Add listeners
            OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
            OpenIABEventManager.transactionRestoredEvent += OnTransactionRestored;
            OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
            OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
            OpenIABEventManager.openIABDestroyedEvent += OnOpenIABDestroyed;
        }

        private static void MapSku()
        {
            // Unknown targets fall back to the Apple field and store, like iOS.
            string preferredStore = OpenIAB_iOS.STORE;

            if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_IOS)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap MapSku for apple store.");
                productIdField = "iap_id_apple";
                preferredStore = OpenIAB_iOS.STORE;

            }
            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap MapSku for google play.");
                productIdField = "iap_id_google";
                preferredStore = OpenIAB_Android.STORE_GOOGLE;
            }
            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
            {
                AY_DebugForAY.Log(logTag, "AY_Iap MapSku for amazon app store.");
                productIdField = "iap_id_amazon";
                preferredStore = OpenIAB_Android.STORE_AMAZON;
            }
            else
            {
                AY_DebugForAY.Log(logTag, "AY_Iap MapSku for apple store.");
                productIdField = "iap_id_apple";
                preferredStore = OpenIAB_iOS.STORE;
            }

            // Map SKUs
            foreach(string iapKey in jsonNodeIAP.Keys)
            {
                if(jsonNodeIAP[iapKey][productIdField] != null && !string.IsNullOrEmpty(jsonNodeIAP[iapKey][productIdField].Value))
                {
                    OpenIAB.mapSku(iapKey, preferredStore, jsonNodeIAP[iapKey][productIdField].Value);
                }
            }
        }

        /// <summary>
        /// Each target is limited to its own single store; only Google gets a public key.
        /// </summary>
        private static void InitOpenIAB()
        {
            if(setupBusying) return;

            setupBusying = true;

            options = new Options();

            if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_IOS)
            {
                options.prefferedStoreNames = new string[] {OpenIAB_iOS.STORE};
                options.availableStoreNames = new string[] {OpenIAB_iOS.STORE};
            }
            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_GOOGLE)
            {
                options.storeKeys = new Dictionary<string, string> {{OpenIAB_Android.STORE_GOOGLE, googlePublicKey}};
                options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
                options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
            }
            else if(AY_Utils.GetTargetType() == AY_Utils.TARGET_TYPE_ANDROID_AMAZON)
            {
                options.prefferedStoreNames = new string[] {OpenIAB_Android.STORE_AMAZON};
                options.availableStoreNames = new string[] {OpenIAB_Android.STORE_AMAZON};
            }
            else
            {
                options.prefferedStoreNames = new string[] {OpenIAB_iOS.STORE};
                options.availableStoreNames = new string[] {OpenIAB_iOS.STORE};
            }

            // The library is told not to check inventory during setup; OnBillingSupported runs
            // QueryInventoryForStart itself.
            options.checkInventory = false;
            options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;

            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
            OpenIAB.enableDebugLogging(true);
            OpenIAB.init(options);
        }

        /// <summary>
        /// The reverse of MapSku: returns the key whose store id equals productId, or null when
        /// none does.
        /// </summary>
        private static string GetKeyByProductId(string productId)
        {
            foreach(string iapKey in jsonNodeIAP.Keys){
                if(jsonNodeIAP[iapKey][productIdField] != null && jsonNodeIAP[iapKey][productIdField].Value == productId)
                {
                    return iapKey;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns {iap_price} taken from the table's localized_price with every leading '$'
        /// removed ("$4.99" becomes "4.99"), or an empty object for a null key or a missing table.
        /// </summary>
        private static JSONNode GetItemInfo(string iapKey)
        {
            JSONNode itemInfo = JSONNode.Parse("{}");

            if(iapKey != null)
            {
                if(jsonNodeIAP != null)
                {
                    if(jsonNodeIAP[iapKey] != null)
                    {
                        itemInfo["iap_price"] = jsonNodeIAP[iapKey]["localized_price"].Value.TrimStart('$');
                    }
                }
            }

            return itemInfo;
        }

        /// <summary>
        /// Fails when the purchase, its signature or its JSON is missing. Otherwise it checks a
        /// 2048-bit PKCS#1 v1.5 signature over the UTF-8 bytes of OriginalJson, using the base64
        /// signature and public key; a malformed base64 string makes Convert.FromBase64String
        /// throw.
        /// </summary>
        private static void IapPurchaseVerifyGoogle(Purchase purchase, Action<bool> action = null)
        {
            if(purchase == null || string.IsNullOrEmpty(purchase.Signature) || string.IsNullOrEmpty(purchase.OriginalJson))
            {
                if(action != null) action(false);
                return;
            }

            if(string.IsNullOrEmpty(googlePublicKey))
            {
                googlePublicKey = AY_Data.GetString("appcfg", "google_key");
            }

            byte[] unsignedData = Encoding.UTF8.GetBytes(purchase.OriginalJson);
            byte[] signature = Convert.FromBase64String(purchase.Signature);
            byte[] publicKey = Convert.FromBase64String(googlePublicKey);
            bool res = AY_CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(unsignedData, signature, publicKey);

            if(action != null)
                action(res);
        }

        /// <summary>
        /// Reports 0 for a new purchase, 2 for a restored one and 1 for any failure. The sandbox
        /// flag in sys picks which verification endpoint to use, and the receipt is placed into the
        /// request body as it stands.
        /// </summary>
        private static void IapPurchaseVerifyIOS(Purchase purchase, Action<int> action = null)
        {
            if(purchase == null || string.IsNullOrEmpty(purchase.Receipt))
            {
                if(action != null) action(1);
                return;
            }

            int isSandbox = AY_Data.GetInt("sys", "sandbox", 0);
            string url = isSandbox >0? 
                "https://sandbox.itunes.apple.com/verifyReceipt" : "https://buy.itunes.apple.com/verifyReceipt";
            string reciptString = "{\"receipt-data\": \"" + purchase.Receipt + "\"}";

            AY_Helper.NetworkHelper(url, reciptString, 
                (WWW www)=>{
                    AY_DebugForAY.Log(logTag, "IapPurchaseVerifyIOS\n text: " + www.text + "\n error: " + www.error);
                    int res = 1;
                    if(String.IsNullOrEmpty(www.error)){
                        var j = SimpleJSON.JSONNode.Parse(www.text);
                        if(j != null && j["status"] != null && j["status"].AsInt == 0){     //verify success
                            if(j["receipt"]["purchase_date_ms"] != null && j["receipt"]["product_id"] != null && j["receipt"]["original_purchase_date_ms"] != null)
                            {
                                string purchase_date_ms = j["receipt"]["purchase_date_ms"].Value;
                                string original_purchase_date_ms = j["receipt"]["original_purchase_date_ms"].Value;
                                long purchase_date_sec = 0;
                                // A value that does not parse leaves 0, which then fails the
                                // one-week window below.
                                long.TryParse(purchase_date_ms, out purchase_date_sec);

                                string productId = j["receipt"]["product_id"].Value;
                                string iapKey = GetiapKeyFromKey("iap_id_apple", purchase.Sku);

                                // 第一笔购买 && 校验票据时间与产品时间相差不到一周 && 商品产品id等于预期产品id
                                if(Mathf.Abs(AY_Utils.GetUtcDtSec() - purchase_date_sec / 1000) < 7 * 24 * 3600 && productId == GetIapConstData(iapKey, productIdField))
                                {
                                    // Equal purchase and original times mean a first purchase;
                                    // otherwise the receipt repeats an earlier transaction.
                                    if(purchase_date_ms == original_purchase_date_ms)
                                    {
                                        res = 0;    // purchase
                                    }
                                    else
                                    {
                                        res = 2;    // restore
                                    }
                                }
                            }
                        }

                    }
                    if(action != null) 
                        action(res);
                });
        }

        /// <summary>
        /// A queued Purchase request; its key and callback are set once in the constructor.
        /// </summary>
        private class PurchaseProduct{

            public PurchaseProduct(string mIapKey, Action<int> mCallback)
            {
                iapKey = mIapKey;
                callback = mCallback;
            }
            public string iapKey { get; private set; }
            public Action<int> callback { get; private set; }
        }
    }
}
