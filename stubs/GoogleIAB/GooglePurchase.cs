// Stand-in for Prime31's Google billing purchase and product details: plain data.
public class GooglePurchase
{
	public enum GooglePurchaseState { Purchased }

	public string productId;
	public string originalJson;
	public string signature;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
	public string productId;
	public string price;
}
