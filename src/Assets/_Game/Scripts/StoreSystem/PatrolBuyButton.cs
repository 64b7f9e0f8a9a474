/*
 * Shows one patrol store offer. Setup stores the owning page and the offer, then calls Refresh.
 * Refresh loads the offer's card definition, fills the name, level, portrait and rarity frame, and
 * then works out the quantity and price. Both values are kept in fields, so the click handler
 * sends the displayed quantity and price to the owning page. When stock is at its maximum, the
 * maxed-out button is shown instead and all click listeners are removed.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;

public class PatrolBuyButton : MonoBehaviour
{
	[SerializeField] private Text m_vehicleNameText;
	[SerializeField] private Image m_portrait;
	[SerializeField] private Text m_levelText;
	[SerializeField] private Transform m_framesContainerT;
	[SerializeField] private Text m_priceText;
	[SerializeField] private Text m_amountText;
	[SerializeField] private Text m_discountLabelText;
	[SerializeField] private GameObject m_regularButton;
	[SerializeField] private GameObject m_maxedOutButton;

	private StoreOffer m_storeOffer;
	private PatrolBuyPageContributor m_owner;
	private int m_productPrice;
	private int m_quantity;

	/// <summary>
	/// Turns "NewImage" on only for a base definition with no patrol in the roster at any step of
	/// its fusion chain; it never turns it off.
	/// </summary>
	void SetNewImageActiveStatus(PatrolCardDef pcd)
	{
		var basePatrolList = PatrolCardDef.GetAllBasePatrolDefs();
		if (!basePatrolList.Contains(pcd))
			return;

		if (RosterManager.InstanceDirect.GetPatrol(pcd)==null)
			transform.FindChild("NewImage").gameObject.SetActive(true);
	}



	void CalculatePriceAndUpdateLabelsAndCallbacks(PatrolCardDef pcd)
	{
		if (pcd.IsStockAtMax())
		{
			m_regularButton.SetActive(false);
			m_maxedOutButton.SetActive(true);
			m_amountText.transform.parent.gameObject.SetActive(false);
			m_discountLabelText.transform.parent.gameObject.SetActive(false);
			GetComponent<Button>().onClick.RemoveAllListeners();
		}
		else
		{
			// First purchase: one unit at FirstPurchasePrice, with no discount label.
			if (!pcd.IsInRoster())
			{
				m_discountLabelText.transform.parent.gameObject.SetActive(false);

				m_quantity = 1;
				m_amountText.text = "x " + m_quantity;

				m_productPrice = pcd.FirstPurchasePrice;
				m_priceText.text = m_productPrice.ToString();
			}
			else
			{
				m_quantity = StoreManager.GetQuantity(m_storeOffer.PatrolAmount, pcd);
				m_amountText.text = "x " + m_quantity;

				m_discountLabelText.transform.parent.gameObject.SetActive (true);
				// Example: PatrolDiscountPartsPerUnit 0.25 shows "-25%".
				m_discountLabelText.text = "-"+100f*m_storeOffer.PatrolDiscountPartsPerUnit+"%";

				// Example: quantity 3 at a later unit price of 12.4 gives 37.2, which rounds to
				// 37.
				float currentPrice = m_quantity * m_storeOffer.GetPatrolLaterUnitPrice(pcd);

				m_productPrice = (int)Mathf.Round(currentPrice);
				m_priceText.text = m_productPrice.ToString();
			}

			// The price turns red only when it exceeds the player's currency; an equal amount
			// stays white.
			m_priceText.color = m_productPrice > MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount()? Color.red : Color.white;

			// Clearing the listeners first stops repeated Refresh calls from stacking click
			// handlers.
			GetComponent<Button>().onClick.RemoveAllListeners();
			GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		}
	}

	public void Refresh()
	{
		PatrolCardDef pcd = (PatrolCardDef)CardDatabase.Instance.GetCardByID(m_storeOffer.PatrolID);
		VehicleDef vd = pcd.PatrolVehicle;

		m_vehicleNameText.text = I2.Loc.ScriptLocalization.Get(vd.NameKey);
		m_levelText.text = pcd.Evolution.ToString();

		m_portrait.sprite = Resources.Load<Sprite> (vd.GetSmallPortraitPath());
		// Only the matching frame is switched on; a rarity outside these three cases shows no
		// frame.
		switch (pcd.Rarity)
		{
		case (int)ECardRarity.eBronze:
			m_framesContainerT.FindChild("Bronze").gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eSilver:
			m_framesContainerT.FindChild("Silver").gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eGold:
			m_framesContainerT.FindChild("Gold").gameObject.SetActive(true);
			break;
		}

		CalculatePriceAndUpdateLabelsAndCallbacks (pcd);
	}

	public void Setup(PatrolBuyPageContributor owner, StoreOffer storeOffer)
	{
		m_owner = owner;
		m_storeOffer = storeOffer;

		Refresh ();
	}

	void OnButtonClicked()
	{
		m_owner.OnButtonClicked(m_storeOffer, m_quantity, m_productPrice);
	}
}
