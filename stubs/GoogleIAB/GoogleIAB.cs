// Stand-in for Prime31's Google in-app billing plug-in: billing is supported and nothing is paid; a purchase fails as not paid unless a test sets TestPurchaseResult.
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>
	/// Set by tests only: the purchase that the next purchaseProduct call succeeds with (its
	/// productId becomes the one bought). It is used once; null, the default, leaves a purchase unpaid.
	/// </summary>
	public static GooglePurchase TestPurchaseResult;

	// Bought and not yet consumed.
	static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	public static void init(string publicKey) { GoogleIABManager.RaiseBillingSupported(); }

	public static void enableLogging(bool shouldEnable) { }

	public static void setAutoVerifySignatures(bool shouldVerify) { }

	/// <summary>Answers with the purchases not yet consumed and one entry per sku asked; no store, so no price.</summary>
	public static void queryInventory(string[] skus)
	{
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus ?? new string[0])
			infos.Add(new GoogleSkuInfo { productId = sku, price = string.Empty });
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(owned), infos);
	}

	public static void purchaseProduct(string sku)
	{
		GooglePurchase purchase = TestPurchaseResult;
		TestPurchaseResult = null;
		if (purchase == null)
		{
			GoogleIABManager.RaisePurchaseFailed("Purchase not paid: no payment can be made here (" + sku + ")");
			return;
		}
		purchase.productId = sku;
		owned.Add(purchase);
		GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	/// <summary>Consumes an owned purchase of the product; the answer comes on the next frame.</summary>
	public static void consumeProduct(string sku)
	{
		GooglePurchase purchase = owned.Find(p => p.productId == sku);
		if (purchase == null)
		{
			GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku);
			return;
		}
		owned.Remove(purchase);
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}
}
