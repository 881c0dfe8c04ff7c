/*
 * Wraps the Prime31 Google billing plugin: init subscribes to its events once and starts billing,
 * a supported connection queries the inventory for the ad-removal SKU, and each owned or newly
 * purchased product goes through ProcessProduct. Only iap_remove_ads has an effect, starting
 * MainMenu's SetPremium coroutine; isInited turns true after a successful inventory query.
 */
using UnityEngine;
using System.Collections.Generic;

using Prime31;

public class BillingHack
{
	public const string Remove_ADS = "iap_remove_ads";
	private static string[] billingKey = new string[]{"YOUR_GOOGLE_PLAY_LICENSE_KEY"};
	
	private static Dictionary<string, int> eu;
	private static Dictionary<string, int> ew;

	private static bool _isInited = false;

	public static bool isInited { get { return _isInited; } }
	
	private static bool ListnersAdded = false;
	
	public static void init()
	{
		if (ListnersAdded)
			return;
		// Set before subscribing so repeated calls never attach the handlers twice; they are
		// attached before GoogleIAB.init starts the connection.
		ListnersAdded = true;
		
		GoogleIABManager.purchaseSucceededEvent += OnProductPurchasedP31;
		GoogleIABManager.purchaseFailedEvent += OnProductPurchaseFailedP31;
		GoogleIABManager.consumePurchaseSucceededEvent += OnProductConsumedP31;
		GoogleIABManager.consumePurchaseFailedEvent += OnProductConsumedFailedP31;
		GoogleIABManager.billingSupportedEvent += OnBillingConnectedP31;
		GoogleIABManager.billingNotSupportedEvent += OnBillingConnectedFailedP31;
		GoogleIABManager.queryInventorySucceededEvent += QueryInventorySuccessP31;
		
		// Joins the key array into the single string passed to the plugin.
		GoogleIAB.init(string.Join(string.Empty, billingKey));
	}
	
	public static void purchase(string SKU)
	{
		GoogleIAB.purchaseProduct(SKU);
	}
	
	public static void consume(string SKU)
	{
		GoogleIAB.consumeProduct(SKU);
	}
	
	private static void OnProcessingPurchasedProductP31(GooglePurchase purchase)
	{
		ProcessProduct(purchase.productId);
	}
	
	private static void ProcessProduct(string SKU)
	{
		switch (SKU)
		{
		case Remove_ADS:
			// A coroutine needs a MonoBehaviour host, so it runs on the LevelManager singleton;
			// other SKUs fall through with no effect.
			MonoSingleton<LevelManager>.Instance.StartCoroutine((UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).SetPremium(true));
			break;
		default:
			break;
		}
	}
	
	private static void OnProcessingConsumeProductP31(GooglePurchase purchase)
	{
		ConsumeProduct(purchase.productId);
	}
	
	private static void ConsumeProduct(string SKU)
	{
		switch (SKU)
		{
		default:
			return;
		}
	}
	
	private static void OnProductPurchasedP31(GooglePurchase purchase)
	{
		// Only purchases in the Purchased state grant the product; other states are just logged.
		if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased) //purchased
		{
			OnProcessingPurchasedProductP31(purchase);
		}
		Debug.Log("Purchased Response: " + purchase.packageName + " " + purchase.purchaseState.ToString());
	}
	private static void OnProductPurchaseFailedP31(string msg, int code)
	{
		Messages.CreateMessage("Purchase Failed", msg);
		
		Debug.Log("Purchase failed: " + msg);
	}
	private static void OnProductConsumedP31(GooglePurchase purchase)
	{
		if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
		{
			OnProcessingConsumeProductP31(purchase);
		}
		Debug.Log("Consume Response: " + purchase.packageName + " " + purchase.purchaseState.ToString());
	}
	private static void OnProductConsumedFailedP31(string msg)
	{
		Debug.Log("Consume failed: " + msg);
	}
	private static void OnBillingConnectedP31()
	{
		Debug.Log("Billing Connected");
		// On each connection, ownership is requested for the ad-removal SKU only.
		GoogleIAB.queryInventory(new string[]{Remove_ADS});
	}
	private static void OnBillingConnectedFailedP31(string msg)
	{
		
		Debug.Log("Billing Connection Failed: " + msg);
	}
	private static void QueryInventorySuccessP31(List<GooglePurchase> purchases, List<GoogleSkuInfo> sku)
	{
		Debug.Log("Query inventory success");
		
		_isInited = true;
		// Each owned product is processed again, so an earlier ad removal is reapplied after every
		// successful query.
		for (int i = 0; i < purchases.Count; i++)
		{
			ProcessProduct(purchases[i].productId);
		}
	}
	
	private static void UpdateStoreData()
	{
	}
}
