// Stand-in for Prime31's Google Play billing plugin. The stand-in store is always unpaid: billing is
// there, a query finds the products but no purchase, and nothing can be bought or consumed.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState { Purchased, Canceled, Refunded }

		public string packageName, productId, orderId, developerPayload, signature, originalJson;
		public GooglePurchaseState purchaseState;
	}

	public class GoogleSkuInfo
	{
		public string productId;
	}

	public static class GoogleIABManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		internal static void billingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
		internal static void inventory(List<GoogleSkuInfo> skus) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(), skus); }
		internal static void purchaseFailed(string error, int response) { if (purchaseFailedEvent != null) purchaseFailedEvent(error, response); }
		internal static void consumeFailed(string error) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
	}

	public static class GoogleIAB
	{
		/// <summary>Google Play's response code for an item that is not available to buy.</summary>
		const int ItemUnavailable = 4;

		/// <summary>
		/// Here every event is raised inside the call that causes it, so a handler subscribed after
		/// init never hears billingSupportedEvent; Prime31's plugin raises its events later, once
		/// the native billing side answers.
		/// </summary>
		public static void init(string publicKey) { GoogleIABManager.billingSupported(); }

		public static void queryInventory(string[] skus)
		{
			List<GoogleSkuInfo> found = new List<GoogleSkuInfo>();
			foreach (string sku in skus) found.Add(new GoogleSkuInfo { productId = sku });
			GoogleIABManager.inventory(found);
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			GoogleIABManager.purchaseFailed("The stand-in store sells nothing: " + sku, ItemUnavailable);
		}

		public static void consumeProduct(string sku) { GoogleIABManager.consumeFailed("No purchase of " + sku + " to consume"); }
	}
}
