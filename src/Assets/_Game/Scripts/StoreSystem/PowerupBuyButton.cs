/*
 * Fills a power-up store button from its key: localized name, price from StoreManager, and a fixed
 * quantity of one. The price is red when it exceeds the player's currency, and the given callback
 * replaces any earlier click listeners.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerupBuyButton : MonoBehaviour
{
	[SerializeField] private Text m_nameText;

	[SerializeField] private Text m_priceText;
	[SerializeField] private Text m_quantity;

	public void Setup(string powerUpKey, UnityEngine.Events.UnityAction onButtonClicked)
	{
		m_nameText.text = I2.Loc.ScriptLocalization.Get (powerUpKey);

		float price = StoreManager.GetPrice (powerUpKey);
		m_priceText.text = price.ToString();

		m_priceText.color = price > MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount()? Color.red : Color.white;
		m_quantity.text = "x 1";

		GetComponent<Button> ().onClick.RemoveAllListeners ();
		GetComponent<Button> ().onClick.AddListener (onButtonClicked);
	}
}
