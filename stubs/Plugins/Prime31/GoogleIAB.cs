// Stand-in for the Prime31 Google In-App Billing plug-in: billing that answers unpaid. Billing is reported
// supported, purchases and consumes fail, and only products a test owns show in the inventory.
// Answers come on a later frame. Not the plug-in; enough for the game's scripts to run.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        /// <summary>
        /// The error code sent with a failed purchase: the item is not available.
        /// </summary>
        private const int ItemUnavailable = 4;

        private static List<string> owned = new List<string>();

        public static void init(string publicKey)
        {
            PluginHost.Later(GoogleIABManager.RaiseBillingSupported);
        }

        /// <summary>
        /// Answers with the asked-for products that are owned; no product details are known.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            List<GooglePurchase> purchases = new List<GooglePurchase>();
            foreach (string sku in skus)
            {
                if (owned.Contains(sku))
                {
                    purchases.Add(new GooglePurchase(sku, string.Empty, GooglePurchase.GooglePurchaseState.Purchased));
                }
            }
            List<GoogleSkuInfo> details = new List<GoogleSkuInfo>();
            PluginHost.Later(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, details));
        }

        public static void purchaseProduct(string sku)
        {
            string message = "Purchasing " + sku + " is not available in this stand-in";
            PluginHost.Later(() => GoogleIABManager.RaisePurchaseFailed(message, ItemUnavailable));
        }

        public static void consumeProduct(string sku)
        {
            string message = "Consuming " + sku + " is not available in this stand-in";
            PluginHost.Later(() => GoogleIABManager.RaiseConsumePurchaseFailed(message));
        }

        /// <summary>
        /// For tests only: the product shows as owned in later inventory answers.
        /// </summary>
        public static void ownProductForTest(string sku)
        {
            if (!owned.Contains(sku))
            {
                owned.Add(sku);
            }
        }
    }

    public static class GoogleIABManager
    {
// The stand-in never completes a purchase or a consume and always supports billing, so these three are
// subscribed to but never raised.
#pragma warning disable 0067
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> billingNotSupportedEvent;
#pragma warning restore 0067
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action billingSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;

        internal static void RaiseBillingSupported()
        {
            if (billingSupportedEvent != null)
            {
                billingSupportedEvent();
            }
        }

        internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> details)
        {
            if (queryInventorySucceededEvent != null)
            {
                queryInventorySucceededEvent(purchases, details);
            }
        }

        internal static void RaisePurchaseFailed(string message, int code)
        {
            if (purchaseFailedEvent != null)
            {
                purchaseFailedEvent(message, code);
            }
        }

        internal static void RaiseConsumePurchaseFailed(string message)
        {
            if (consumePurchaseFailedEvent != null)
            {
                consumePurchaseFailedEvent(message);
            }
        }
    }

    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased,
            Canceled,
            Refunded
        }

        internal GooglePurchase(string productId, string packageName, GooglePurchaseState purchaseState)
        {
            this.productId = productId;
            this.packageName = packageName;
            this.purchaseState = purchaseState;
        }

        public string productId { get; private set; }
        public string packageName { get; private set; }
        public GooglePurchaseState purchaseState { get; private set; }
    }

    /// <summary>
    /// A product's store details; the stand-in knows none, so none are ever sent.
    /// </summary>
    public class GoogleSkuInfo
    {
        public string productId { get; private set; }
        public string price { get; private set; }
        public string title { get; private set; }
    }
}
