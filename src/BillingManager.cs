/*
 * Maps Purchases values to store SKUs; GetPurchaseID throws KeyNotFoundException for an unmapped
 * value, and GetAllPurchaseIDs returns a fresh array of every SKU.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BillingManager
{
	private static Dictionary<Purchases, string> purchaseIDs = new Dictionary<Purchases,string>()
	{
		{ Purchases.RemoveAds, BillingHack.Remove_ADS },
	};
	
	public static string GetPurchaseID(Purchases purchaseName)
	{
		return purchaseIDs[purchaseName];
	}
	
	public static string[] GetAllPurchaseIDs()
	{
		List<string> list = new List<string>(purchaseIDs.Count);
		foreach (KeyValuePair<Purchases, string> kvp in purchaseIDs)
		{
			list.Add(kvp.Value);
		}
		
		return list.ToArray();
	}
}
