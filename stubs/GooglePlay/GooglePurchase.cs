// Stand-in for Prime31's GooglePurchase and GoogleSkuInfo (Google IAB plug-in, global namespace): plain data
// of a purchase and of a store item, as the billing stand-in fills them.
public class GooglePurchase
{
	public string productId { get; set; }
	public string purchaseToken { get; set; }
	public string originalJson { get; set; }
	public string signature { get; set; }
}

public class GoogleSkuInfo
{
	public string productId { get; set; }
	public string priceCurrencyCode { get; set; }
	public long priceAmountMicros { get; set; }
}
