// Stand-in for Prime31 Google billing (GoogleIAB, GoogleIABManager, GooglePurchase, GoogleSkuInfo): lists products from prices.json; every purchase answers unpaid unless a test has called GoogleIAB.TestPaysNext().
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

#pragma warning disable CS0067, CS0649 // billing is always supported; Price is filled from JSON

public class GooglePurchase
{
	public string orderId;
	public string productId;
	public string purchaseToken;

	public override string ToString()
	{
		return "GooglePurchase " + productId + " order " + orderId;
	}
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
	public string priceCurrencyCode;

	public override string ToString()
	{
		return "GoogleSkuInfo " + productId + " " + price + " " + priceCurrencyCode;
	}
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { Engine.Post(() => billingSupportedEvent?.Invoke()); }
	internal static void InventoryLoaded(List<GooglePurchase> owned, List<GoogleSkuInfo> skus) { Engine.Post(() => queryInventorySucceededEvent?.Invoke(owned, skus)); }
	internal static void PurchaseSucceeded(GooglePurchase purchase) { Engine.Post(() => purchaseSucceededEvent?.Invoke(purchase)); }
	internal static void PurchaseFailed(string error) { Engine.Post(() => purchaseFailedEvent?.Invoke(error)); }
	internal static void ConsumeSucceeded(GooglePurchase purchase) { Engine.Post(() => consumePurchaseSucceededEvent?.Invoke(purchase)); }
	internal static void ConsumeFailed(string error) { Engine.Post(() => consumePurchaseFailedEvent?.Invoke(error)); }
}

public static class GoogleIAB
{
	class Price
	{
		public string price;
		public string currency;
	}

	static Dictionary<string, Price> prices;
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
	static bool paysNext;

	// Products asked for; each purchase attempt (product id), paid or not.
	public static readonly List<string> PurchaseAttempts = new List<string>();

	// Test-only switch: the next purchaseProduct call is paid. Nothing in the game or the player calls it.
	public static void TestPaysNext()
	{
		paysNext = true;
	}

	// prices.json: { "product id": { "price": "$0.99", "currency": "USD" }, ... }
	static Dictionary<string, Price> Prices
	{
		get { return prices ?? (prices = JsonConvert.DeserializeObject<Dictionary<string, Price>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "GoogleBilling", "prices.json")))); }
	}

	/// <summary>
	/// publicKey is not read and billingSupportedEvent is posted on every call, so
	/// billingNotSupportedEvent never fires here; the real plugin connects to the device's billing
	/// service and can report it unsupported.
	/// </summary>
	public static void init(string publicKey)
	{
		GoogleIABManager.BillingSupported();
	}

	// Answers with the asked products that the store knows (prices.json) and the purchases not yet consumed.
	public static void queryInventory(string[] skus)
	{
		var found = skus.Where(Prices.ContainsKey).Select(sku => new GoogleSkuInfo { productId = sku, price = Prices[sku].price, priceCurrencyCode = Prices[sku].currency }).ToList();
		GoogleIABManager.InventoryLoaded(new List<GooglePurchase>(owned), found);
	}

	public static void purchaseProduct(string sku)
	{
		PurchaseAttempts.Add(sku);
		if (!paysNext || sku == null || !Prices.ContainsKey(sku))
		{
			Debug.Log("Google billing: purchase of " + sku + " not paid");
			GoogleIABManager.PurchaseFailed("Purchase not paid (billing stand-in)");
			return;
		}
		paysNext = false;
		// The order id counts every attempt, paid or not, so a paid third attempt gives
		// "GPA.STANDIN-3"; the token is a fresh random GUID, not one issued by a store.
		var purchase = new GooglePurchase { productId = sku, orderId = "GPA.STANDIN-" + PurchaseAttempts.Count, purchaseToken = Guid.NewGuid().ToString("N") };
		owned.Add(purchase);
		GoogleIABManager.PurchaseSucceeded(purchase);
	}

	public static void consumeProduct(string sku)
	{
		var purchase = owned.FirstOrDefault(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.ConsumeFailed("Item not owned: " + sku);
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.ConsumeSucceeded(purchase);
	}

	/// <summary>
	/// Empty here, as there is no billing service connection to release; the real call unbinds from
	/// it.
	/// </summary>
	public static void unbindService()
	{
	}
}
