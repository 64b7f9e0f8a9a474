// Stand-in for Prime31's Google IAB plug-in (GoogleIAB, global namespace): no billing service. No key is made
// or checked. init reports billing supported; queryInventory answers, for each SKU asked, a GoogleSkuInfo
// with no real price (0, currency "N/A") so the store can list the packs, and no owned purchases; every
// purchaseProduct fails with "billing unavailable in this port" (response 3, BILLING_UNAVAILABLE), so the
// game shows its purchase-failed popup. Only a test's own call GoogleIABStandIn.AnswerPaid(true) makes
// purchases succeed. As on the device, answers come as GoogleIABManager events on a later frame.
using System.Collections.Generic;

public static class GoogleIAB
{
	public const string StandInCurrencyCode = "N/A";
	public const int BillingUnavailableResponse = 3;

	private static bool s_isBound;
	private static int s_purchaseCounter;
	private static readonly Dictionary<string, GooglePurchase> s_owned = new Dictionary<string, GooglePurchase>();

	public static void init(string publicKey)
	{
		s_isBound = true;
		GoogleIABManager.Post(GoogleIABManager.RaiseBillingSupported);
	}

	public static void unbindService()
	{
		s_isBound = false;
	}

	// No signatures to verify here.
	public static void setAutoVerifySignatures(bool shouldVerify)
	{
	}

	public static void queryInventory(string[] skus)
	{
		if (!s_isBound)
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventoryFailed("billing service not bound (call init first)"));
			return;
		}
		List<GooglePurchase> purchases = new List<GooglePurchase>(s_owned.Values);
		List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
		if (skus != null)
		{
			foreach (string sku in skus)
			{
				if (!string.IsNullOrEmpty(sku))
				{
					skuInfos.Add(new GoogleSkuInfo { productId = sku, priceCurrencyCode = StandInCurrencyCode, priceAmountMicros = 0L });
				}
			}
		}
		GoogleIABManager.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(purchases, skuInfos));
	}

	public static void purchaseProduct(string sku)
	{
		if (!s_isBound || !GoogleIABStandIn.IsPaid)
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseFailed("billing unavailable in this port (" + sku + ")", BillingUnavailableResponse));
			return;
		}
		s_purchaseCounter++;
		GooglePurchase purchase = new GooglePurchase
		{
			productId = sku,
			purchaseToken = "standin-token-" + s_purchaseCounter,
			originalJson = "{\"orderId\":\"STANDIN." + s_purchaseCounter + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}",
			signature = string.Empty
		};
		s_owned[sku] = purchase;
		GoogleIABManager.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
	}

	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase;
		if (sku != null && s_owned.TryGetValue(sku, out purchase))
		{
			s_owned.Remove(sku);
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
		else
		{
			GoogleIABManager.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed(sku));
		}
	}

	public static void consumeProducts(string[] skus)
	{
		if (skus == null)
		{
			return;
		}
		foreach (string sku in skus)
		{
			consumeProduct(sku);
		}
	}

	// Forgets owned purchases and the binding (GoogleIABStandIn.Reset).
	internal static void ResetState()
	{
		s_isBound = false;
		s_owned.Clear();
	}
}
