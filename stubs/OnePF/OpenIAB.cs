// Stand-in for OpenIAB (OnePF) billing: the store answers unpaid (no purchases; a purchase fails as cancelled), through the event manager's messages.
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING }
    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
        public const string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public const string STORE = "appstore";
    }

    public class Options
    {
        public string[] availableStoreNames = new string[0];
        public string[] prefferedStoreNames = new string[0];
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
    }

    /// <summary>A purchase, read from the store's JSON: {"itemType","sku","purchaseTime","cancelTime" (ms),"originalJson","signature","receipt"}.</summary>
    public class Purchase
    {
        private readonly string json;

        internal Purchase(string json)
        {
            this.json = json;
            JSONNode node = JSONNode.Parse(json);
            ItemType = node["itemType"];
            Sku = node["sku"];
            PurchaseTime = long.TryParse(node["purchaseTime"], out long time) ? time : 0;
            CancelTime = long.TryParse(node["cancelTime"], out long cancel) ? cancel : 0;
            OriginalJson = node["originalJson"];
            Signature = node["signature"];
            Receipt = node["receipt"];
        }

        public string ItemType { get; }
        public string Sku { get; }
        public long PurchaseTime { get; }
        public long CancelTime { get; }
        public string OriginalJson { get; }
        public string Signature { get; }
        public string Receipt { get; }

        public string Serialize() => json;
    }

    /// <summary>A product's details, read from the store's JSON: {"sku","price","priceValue","description"}.</summary>
    public class SkuDetails
    {
        internal SkuDetails(JSONNode node)
        {
            Sku = node["sku"];
            Price = node["price"];
            PriceValue = node["priceValue"];
            Description = node["description"];
        }

        public string Sku { get; }
        public string Price { get; }
        public string PriceValue { get; }
        public string Description { get; }
    }

    /// <summary>The store's inventory, read from its JSON: {"purchaseMap":{sku: purchase},"skuMap":{sku: details}}.</summary>
    public class Inventory
    {
        private readonly Dictionary<string, Purchase> purchases = new Dictionary<string, Purchase>();
        private readonly List<SkuDetails> skus = new List<SkuDetails>();

        internal Inventory(string json)
        {
            JSONNode node = JSONNode.Parse(json);
            foreach (string sku in node["purchaseMap"].Keys)
                purchases[sku] = new Purchase(node["purchaseMap"][sku].ToString());
            foreach (JSONNode details in node["skuMap"].Childs)
                skus.Add(new SkuDetails(details));
        }

        public List<Purchase> GetAllPurchases() => new List<Purchase>(purchases.Values);
        public List<SkuDetails> GetAllAvailableSkus() => new List<SkuDetails>(skus);
        public Purchase GetPurchase(string sku) => purchases.TryGetValue(sku, out Purchase p) ? p : null;
    }

    /// <summary>
    /// Receives the store's messages by name (SendMessage to the "OpenIABEventManager" object, as the native plugin
    /// delivers them) and raises the matching static event.
    /// </summary>
    public class OpenIABEventManager : MonoBehaviour
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;
        public static event Action openIABDestroyedEvent;

        private void OnBillingSupported(string empty) => billingSupportedEvent?.Invoke();
        private void OnBillingNotSupported(string error) => billingNotSupportedEvent?.Invoke(error);
        private void OnQueryInventorySucceeded(string json) => queryInventorySucceededEvent?.Invoke(new Inventory(json));
        private void OnQueryInventoryFailed(string error) => queryInventoryFailedEvent?.Invoke(error);
        private void OnPurchaseSucceeded(string json) => purchaseSucceededEvent?.Invoke(new Purchase(json));

        /// <summary>message: "errorCode|errorMessage".</summary>
        private void OnPurchaseFailed(string message)
        {
            string[] parts = message.Split('|', 2);
            purchaseFailedEvent?.Invoke(int.Parse(parts[0]), parts.Length > 1 ? parts[1] : "");
        }

        private void OnConsumePurchaseSucceeded(string json) => consumePurchaseSucceededEvent?.Invoke(new Purchase(json));
        private void OnConsumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);
        private void OnTransactionRestored(string sku) => transactionRestoredEvent?.Invoke(sku);
        private void OnRestoreSucceeded(string empty) => restoreSucceededEvent?.Invoke();
        private void OnRestoreFailed(string error) => restoreFailedEvent?.Invoke(error);
        private void OnOpenIABDestroyed(string empty) => openIABDestroyedEvent?.Invoke();
    }

    /// <summary>The store: it has no purchases and every purchase is cancelled. Its answers go to the event manager at once.</summary>
    public static class OpenIAB
    {
        private static string store = OpenIAB_Android.STORE_GOOGLE;

        /// <summary>
        /// This has no effect here, whereas OpenIAB turns on its plugin's debug log.
        /// </summary>
        public static void enableDebugLogging(bool enabled) { }

        /// <summary>Store SKUs only matter for purchases, which this store never has.</summary>
        public static void mapSku(string sku, string storeName, string storeSku) { }

        public static void init(Options options)
        {
            // Only the first preferred store name is kept, and it only picks the cancel code.
            // Billing is then reported as supported at once, where OpenIAB would connect to a real
            // store with these options.
            if (options.prefferedStoreNames.Length > 0) store = options.prefferedStoreNames[0];
            Send("OnBillingSupported", "");
        }

        /// <summary>
        /// This answers with an empty inventory whatever SKUs are asked, so GetAllPurchases and
        /// GetAllAvailableSkus give empty lists; OpenIAB queries the store instead.
        /// </summary>
        public static void queryInventory(string[] skus) => Send("OnQueryInventorySucceeded", "{\"purchaseMap\":{},\"skuMap\":{}}");

        /// <summary>
        /// Nothing is ever charged: the purchase fails at once as user-cancelled (see Cancelled),
        /// while OpenIAB opens the store's purchase flow.
        /// </summary>
        public static void purchaseProduct(string sku) => Cancelled();

        public static void purchaseSubscription(string sku) => Cancelled();

        /// <summary>
        /// Nothing is consumed in any store; the same purchase JSON comes back as a success.
        /// </summary>
        public static void consumeProduct(Purchase purchase) => Send("OnConsumePurchaseSucceeded", purchase.Serialize());

        /// <summary>
        /// Nothing is restored here, so no transactionRestoredEvent comes before the success.
        /// </summary>
        public static void restoreTransactions() => Send("OnRestoreSucceeded", "");

        /// <summary>The user-cancelled code of the store: 6 on Amazon, -1005 on Google Play; the App Store's text says cancelled.</summary>
        private static void Cancelled() => Send("OnPurchaseFailed", (store == OpenIAB_Android.STORE_AMAZON ? "6" : "-1005") + "|User cancelled");

        private static void Send(string method, string message)
        {
            // The message is delivered synchronously, inside the call that sent it, not on a later
            // frame as the native plugin's messages are.
            GameObject manager = GameObject.Find(nameof(OpenIABEventManager));
            if (manager != null) manager.SendMessage(method, message);
        }
    }
}
