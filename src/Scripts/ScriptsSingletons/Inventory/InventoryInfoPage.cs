/*
 * Menu page that shows each enhancer item's stock, refreshed on entry before the base page logic
 * runs.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class InventoryInfoPage : AbstractMenuPage 
{
	[SerializeField] powerUpd[] m_powerUps;

	[Serializable]public struct powerUpd
	{
		
		public string m_powerUpName;
		public GameObject m_on;
		public GameObject m_off;
		public Text m_amountOn;
		public Text m_amountOff;
	}

	public override void OnEnter()
	{
		Refresh();
		base.OnEnter();
	}
	public override void Refresh (){
		
		// Slot i is read as EEnhancerItemId i, so m_powerUps must follow that enum's order.
		// Positive stock shows the on objects with the amount; otherwise the off objects show it.
		for (int i = 0; i < m_powerUps.Length; i++) {
			float amount = MonoSingleton<EnhancerItemStock>.Instance.GetAmount((EEnhancerItemId)i);
			if (amount > 0) {
				m_powerUps [i].m_on.SetActive (true);
				m_powerUps [i].m_off.SetActive (false);
				m_powerUps [i].m_amountOn.text = amount.ToString ();
			} else {
				m_powerUps [i].m_on.SetActive (false);
				m_powerUps [i].m_off.SetActive (true);
				m_powerUps [i].m_amountOff.text = amount.ToString ();
			}

		}
	}
}
