// A product of the platform store with its local price.
public class PurchasableProduct
{
	public string productId;
	public string currencyId;
	public double price;
	public int order;
}
