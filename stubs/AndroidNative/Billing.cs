// Stand-in for Android Native's in-app billing (AndroidInAppPurchaseManager, its inventory, products and results):
// the store loads and lists the products added, but every purchase fails with response 3 (billing unavailable)
// and nothing is ever owned.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleProductTemplate
{
	public string SKU;
	public float Price;
	public string LocalizedPrice = string.Empty;
	public string Title = string.Empty;
	public string Description = string.Empty;
	public long PriceAmountMicros;
	public string PriceCurrencyCode = string.Empty;
	public string OriginalJson = string.Empty;
}

public class GooglePurchaseTemplate
{
	public string SKU;
}

public class BillingResult
{
	public int response;
	public bool isSuccess;
	public GooglePurchaseTemplate purchase;

	public BillingResult(int response, string sku)
	{
		this.response = response;
		isSuccess = response == 0;
		purchase = new GooglePurchaseTemplate { SKU = sku };
	}
}

public class AndroidInventory
{
	internal Dictionary<string, GoogleProductTemplate> products = new Dictionary<string, GoogleProductTemplate>();

	public GoogleProductTemplate GetProductDetails(string sku)
	{
		GoogleProductTemplate product;
		return sku != null && products.TryGetValue(sku, out product) ? product : null;
	}

	/// <summary>
	/// Always false here, so nothing is ever owned; the real inventory answers from the purchases
	/// Google Play reported.
	/// </summary>
	public bool IsProductPurchased(string sku)
	{
		return false;
	}
}

public class AndroidInAppPurchaseManager
{
	public const int BILLING_RESPONSE_RESULT_OK = 0;
	public const int BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE = 3;
	public const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

	private static AndroidInAppPurchaseManager instance;

	public static event Action<BillingResult> ActionBillingSetupFinished = delegate { };
	public static event Action<BillingResult> ActionRetrieveProducsFinished = delegate { };
	public static event Action<BillingResult> ActionProductPurchased = delegate { };
	public static event Action<BillingResult> ActionProductConsumed = delegate { };

	public AndroidInventory Inventory = new AndroidInventory();
	public bool IsConnected { get; private set; }
	public bool IsInventoryLoaded { get; private set; }

	public static AndroidInAppPurchaseManager Instance
	{
		get { return instance ?? (instance = new AndroidInAppPurchaseManager()); }
	}

	internal static void reset()
	{
		instance = null;
	}

	public void AddProduct(string sku)
	{
		if (sku != null && !Inventory.products.ContainsKey(sku))
		{
			// Only SKU and a minimal OriginalJson are set; price, title and description stay empty
			// or zero, not store details.
			Inventory.products[sku] = new GoogleProductTemplate { SKU = sku, OriginalJson = "{\"productId\":\"" + sku + "\"}" };
		}
	}

	public void LoadStore()
	{
		EngineHost.Later(1, delegate
		{
			IsConnected = true;
			ActionBillingSetupFinished(new BillingResult(BILLING_RESPONSE_RESULT_OK, null));
			RetrieveProducDetails();
		});
	}

	public void RetrieveProducDetails()
	{
		EngineHost.Later(1, delegate
		{
			IsInventoryLoaded = IsConnected;
			ActionRetrieveProducsFinished(new BillingResult(IsConnected ? BILLING_RESPONSE_RESULT_OK : BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, null));
		});
	}

	/// <summary>
	/// No purchase flow opens: one frame later every purchase reports response 3, billing
	/// unavailable.
	/// </summary>
	public void Purchase(string sku)
	{
		Console.WriteLine("[android] purchase \"" + sku + "\": billing unavailable (response " + BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE + ")");
		EngineHost.Later(1, delegate
		{
			ActionProductPurchased(new BillingResult(BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE, sku));
		});
	}

	public void Consume(string sku)
	{
		EngineHost.Later(1, delegate
		{
			ActionProductConsumed(new BillingResult(BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED, sku));
		});
	}
}
