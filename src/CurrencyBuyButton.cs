/*
 * A shop button that shows one gatcha offer's title, amount and banner image and, when clicked,
 * plays a sound and hands the offer back to its owning contributor. Offers paid in hard currency
 * take their price from the store's purchasable product for the offer's SKU. If no product is
 * found, the button is disabled and no click listener is added.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;
using DarkTonic.MasterAudio;

public class CurrencyBuyButton : MonoBehaviour
{

	[SerializeField]
	private Text 	m_nameText;

	[SerializeField]
	private Text 	m_priceText;

	[SerializeField]
	private Text 	m_amountText;

	[SerializeField]
	private Image	m_image;

	private 	GatchaOffer 				m_gatchaOffer;
	private 	CurrencyBuyPageContributor 	m_owner;

	private static int GetCurrencyAmount(GatchaOffer go)
	{
		// Reads the amount from the first card of the first group in the offer's first entry, so
		// that card must be a PrizeDef or the cast throws.
		return ((PrizeDef)go.EntryList[0].Bucket.BucketContent[0].PossibleGroups[0].CardsList[0]).Amount;
	}

	public void Setup(CurrencyBuyPageContributor owner,  GatchaOffer gatchaOffer)
	{
		m_owner 		= owner;
		m_gatchaOffer 	= gatchaOffer;
		m_nameText.text = gatchaOffer.GetTitle();
		m_amountText.text = "x " + GetCurrencyAmount (gatchaOffer).ToString();
		m_image.sprite = Resources.Load<Sprite>(gatchaOffer.BannerPrefab);
		// Non-hard-currency offers show the offer's own amount as the price; hard-currency offers
		// show the store price and currency id.
		if(gatchaOffer.Currency != ECurrencyType.eHardCurrency)
		{
			m_priceText.text = gatchaOffer.CurrencyAmount.ToString();
			GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		}
		else
		{
			PurchasableProduct pProduct = MonoSingleton<StoreManager>.Instance.GetPurchasableProduct(gatchaOffer.IapSKU);
			if(pProduct == null)
			{
				GetComponent<Button>().interactable = false;
				return;
			}
			m_priceText.text = pProduct.price.ToString() + " " + pProduct.currencyId;
			GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		}
	}

	public void OnButtonClicked()
	{
		MasterAudio.PlaySoundAndForget("UI_Game_Start");
		m_owner.OnButtonClicked(m_gatchaOffer);
	}
}
