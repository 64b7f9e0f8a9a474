using System.Collections.Generic;

/// <summary>
/// Base of the native purchase controllers: the products the platform store offers and the outcome events of a
/// purchase, which PurchaseManager lets the game subscribe to.
/// </summary>
public abstract class PurchaseController
{
	public delegate void OnPurchasableProductsReceived(List<PurchasableProduct> products);
	public delegate void OnPurchaseSuccess(string productId);
	public delegate void OnPurchaseFail(string message);
	public delegate void OnPurchaseCancel();
	public delegate void OnRecoveryPurchase(string productId);

	public event OnPurchasableProductsReceived OnPurchasableProductsReceivedEvent;
	public event OnPurchaseSuccess OnPurchaseSuccessEvent;
	public event OnPurchaseFail OnPurchaseFailEvent;
	public event OnPurchaseCancel OnPurchaseCancelEvent;
	public event OnRecoveryPurchase OnRecoveryPurchaseEvent;

	protected bool m_isBillingSupported;
	protected List<PurchasableProduct> m_products;

	public bool IsBillingSupported
	{
		get { return m_isBillingSupported; }
	}

	public abstract void RetrievePurchasableProducts(string[] skus);

	public abstract void PurchaseProduct(string sku);

	public abstract void OnDestroy();

	protected void PublishProductsReceivedEvent(List<PurchasableProduct> products)
	{
		if (OnPurchasableProductsReceivedEvent != null)
		{
			OnPurchasableProductsReceivedEvent(products);
		}
	}

	protected void PublishPurchaseCancelEvent()
	{
		if (OnPurchaseCancelEvent != null)
		{
			OnPurchaseCancelEvent();
		}
	}

	protected void PublishPurchaseFailEvent(string message)
	{
		if (OnPurchaseFailEvent != null)
		{
			OnPurchaseFailEvent(message);
		}
	}

	// A purchase of this session went through: the receipt is not checked further here.
	protected void ReceivePurchaseResponse(string productId, string receipt)
	{
		if (OnPurchaseSuccessEvent != null)
		{
			OnPurchaseSuccessEvent(productId);
		}
	}

	// A purchase left owned by an earlier session was consumed now.
	protected void ReceiveRecoveryPurchaseResponse(string productId, string receipt)
	{
		if (OnRecoveryPurchaseEvent != null)
		{
			OnRecoveryPurchaseEvent(productId);
		}
	}
}
