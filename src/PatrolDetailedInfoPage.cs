/*
 * Detailed view of one patrol: rarity frame, name, evolution level, big portrait, type icons,
 * speed, weight and health bars, supported power-up counts, and an upgrade area. The owning page
 * calls Setup with itself and the patrol, then Refresh, then OnEnter, which stacks the page in the
 * main menu manager. The upgrade area shows a maxed-out badge, a get-more button priced in soft
 * currency and possibly discounted by a store offer, or an upgrade button that fuses the patrol.
 * Upgrading swaps in the evolved patrol and redraws; exiting refreshes the parent page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CardSystem;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

[AddComponentMenu("PagesUI/Patrol Detailed Info Page")]
public class PatrolDetailedInfoPage : AbstractMenuPage
{
	[SerializeField]
	private Text m_vehicleNameText;

	[SerializeField]
	private Text m_evolutionLevelText;

	[SerializeField]
	private Image m_vehiclePortrait;

	[SerializeField]
	private GameObject m_framesContainer;

	[SerializeField]
	private Text m_upgradeText;

	[SerializeField]
	private Image m_upgradeBar;

	[SerializeField]
	private GameObject m_maxedOutButtonGameObject;

	[SerializeField]
	private Button m_getMoreButton;

	[SerializeField]
	private Button m_upgradeButton;


	[SerializeField]
	private GameObject m_onUpgradeEffect;

	[SerializeField]
	private Animation m_onUpgradeEffectAnim;

	[SerializeField]
	private string m_onUpgradeSFX;

	[SerializeField]
	private string m_onGetMoreSFX;


	[SerializeField]
	private GameObject m_upgradeAvailableAnimGameObject;

	[SerializeField]
	private Text m_upgradePriceText;
	
	[SerializeField]
	private Text m_discountPercentageText;

	[SerializeField]
	private GameObject m_undercoverVehicleType;

	[SerializeField]
	private GameObject m_bulletproofVehicleType;

	[SerializeField]
	private GameObject m_specialVehicleType;

	[SerializeField]
	private Image m_speedBarImage;

	[SerializeField]
	private Image m_weightBarImage;

	[SerializeField]
	private Image m_healthBarImage;

	[Tooltip("Order is: Watch, Pit, Shield, Spike")]
	[SerializeField]
	private GameObject[] m_activeIcons;


	private ArrayList	m_baseStatValues;
	private ArrayList	m_modifiedStatValues;

	private Patrol 					m_patrol;
	private AbstractMenuPage		m_parent;
	/// <summary>
	/// Price last shown on the get-more or upgrade button; OnGetMoreButtonClicked reports it, so it
	/// reflects the latest RefreshUpgradeButton call.
	/// </summary>
	private int						m_actionPrice;

	public override void OnEnter()
	{
		base.OnEnter();
		MonoSingleton<MainMenuManager>.Instance.StackPage(this);
	}

	public void Setup(AbstractMenuPage parent, Patrol patrol)
	{
		m_parent 				= parent;
		m_patrol 				= patrol;
	}		

	/// <summary>
	/// Asks the vehicle instance to repair, then redraws the page so the result is shown.
	/// </summary>
	public void TryToRepair()
	{
		m_patrol.PatrolVehicleInstance.TryToRepair();
		Refresh();
	}

	/// <summary>
	/// Every optional element is hidden first, so each call ends with exactly one of the maxed-out
	/// badge, the get-more button or the upgrade button visible.
	/// </summary>
	private void RefreshUpgradeButton(PatrolCardDef pcd)
	{
		//Hide
		m_onUpgradeEffect.SetActive(false);
		m_onUpgradeEffectAnim.Stop();
		m_maxedOutButtonGameObject.SetActive(false);
		m_getMoreButton.gameObject.SetActive(false);
		m_upgradeButton.gameObject.SetActive(false); 
		m_discountPercentageText.transform.parent.gameObject.SetActive(false);


		// No fusion result means the patrol cannot evolve further: the bar is full, the text is
		// empty and the maxed-out badge is shown.
		if(pcd.FusionResult == null)
		{
			m_maxedOutButtonGameObject.SetActive(true);
			m_upgradeText.text = string.Empty;
			m_upgradeBar.fillAmount = 1.0f;
			return;
		}

			
		int requiredAmount 		= pcd.FusionAmountNeeded;
		float haveReqAmount 	= (pcd.FusionMaterial == null) ? 0 : MonoSingleton<PatrolCardStock>.Instance.GetAmount(pcd.FusionMaterial);
		m_upgradeText.text 		= ScriptLocalization.Get("motorpool_Upgrade") + " " + (int)haveReqAmount + " / " + requiredAmount;
		// The zero check keeps the division out; for example, 2 of 4 owned fills half the bar.
		m_upgradeBar.fillAmount = (requiredAmount == 0) ? 0 : Mathf.Min(1.0f, haveReqAmount / requiredAmount);
		
		
		// With too little material, the page offers to buy the material directly at its later
		// purchase price instead of upgrading.
		if(haveReqAmount < requiredAmount)
		{
			m_getMoreButton.gameObject.SetActive(true);
			m_actionPrice = pcd.LaterPurchasePrice;

			// Picks which day's store offers apply. If today's day of the month equals the next
			// reset's, the offers keyed by yesterday's midnight are used; otherwise today's
			// midnight is used. For example, at 10:00 on the 5th with a reset at 20:00 on the 5th,
			// the key for the 4th is looked up.
			DateTime resetDateTime = 	PatrolBuyPageContributor.GetNextResetDateTime();
			DateTime todayDate    = 		DateTime.Now;
			if(todayDate.Day == resetDateTime.Day)
				todayDate = 			DateTime.Today.AddHours(-24);
			else
				todayDate = 			DateTime.Today;

			if(MonoSingleton<CardDatabase>.Instance.GetStoreOffers().ContainsKey(todayDate))
			{
				List<StoreOffer> todayOrderOffers = MonoSingleton<CardDatabase>.Instance.GetStoreOffers()[todayDate];
				// Only the first three offers of that day are checked for this material, and the
				// first match applies its discount.
				int nbOffers = Mathf.Min(3, todayOrderOffers.Count);
				for(int i = 0; i < nbOffers; ++i)
				{
					if(pcd.FusionMaterial.ID == todayOrderOffers[i].PatrolID)
					{
						// For example, a price of 200 with a discount of 0.25 becomes round(150) =
						// 150, and the label reads "-25%".
						m_actionPrice = (int) Mathf.Round(m_actionPrice * (1.0f-todayOrderOffers[i].PatrolDiscountPartsPerUnit));
						m_discountPercentageText.transform.parent.gameObject.SetActive(true);
						m_discountPercentageText.text = "-" + 100 * todayOrderOffers[i].PatrolDiscountPartsPerUnit + "%";
						break;
					}
				}
			}

			// Only the label colour reflects whether soft currency is short; the get-more button
			// itself stays shown either way.
			Text priceText = m_getMoreButton.transform.FindChild ("price").FindChild ("Price_Label").GetComponent<Text>();
			priceText.text =  m_actionPrice.ToString();
			bool isEnough = m_actionPrice <= MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount((int)ECurrencyType.eSoftCurrency);
			priceText.color = (isEnough) ? Color.white : Color.red;
			return;
		}
		// With enough material, the upgrade button shows the fusion price. Its listeners are
		// cleared before one is added, so repeated refreshes do not stack handlers. When soft
		// currency is short, a click opens the not-enough-money popup instead.
		bool enoughToFuse = (pcd.FusionPrice <= MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount((int)ECurrencyType.eSoftCurrency));
		m_upgradeButton.gameObject.SetActive(true);
		m_actionPrice = pcd.FusionPrice;

		Text fusionText = m_upgradeButton.transform.FindChild ("Price_Label").FindChild ("Price_Label").GetComponent<Text> ();
		fusionText.text = m_actionPrice.ToString();
		fusionText.color = (enoughToFuse) ? Color.white : Color.red;

		m_upgradeAvailableAnimGameObject.SetActive(enoughToFuse);
		m_upgradeButton.onClick.RemoveAllListeners();

		if (enoughToFuse)
			m_upgradeButton.onClick.AddListener (OnUpgradeVehicleButtonClicked);
		else
			m_upgradeButton.onClick.AddListener (MonoSingleton<StoreManager>.Instance.ShowNotEnoughMoneyPopup);


	}

	/// <summary>
	/// Rebuilds the whole page from m_patrol. The frames are found by child name and all hidden
	/// before the one for the card's rarity is shown.
	/// </summary>
	public override void Refresh()
	{

		// Reset
		GameObject frameBronze = m_framesContainer.transform.FindChild ("Bronze").gameObject;
		frameBronze.SetActive (false);
		GameObject frameSilver = m_framesContainer.transform.FindChild ("Silver").gameObject;
		frameSilver.SetActive (false);
		GameObject frameGold = m_framesContainer.transform.FindChild ("Gold").gameObject;
		frameGold.SetActive (false);
		switch(((PatrolCardDef)m_patrol.GetDefinition()).Rarity)
		{
		case (int)ECardRarity.eBronze:
			frameBronze.gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eSilver:
			frameSilver.gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eGold:
			frameGold.gameObject.SetActive(true);
			break;
		}

		// Type icons are reset before being set from the vehicle definition, because UpdatePatrol
		// reuses this page for another patrol.
		m_bulletproofVehicleType.SetActive (false);
		m_undercoverVehicleType.SetActive (false);
		m_specialVehicleType.SetActive (false);
		m_vehicleNameText.text 	= m_patrol.GetName();
		PatrolCardDef pc = (PatrolCardDef) m_patrol.GetDefinition();
		m_evolutionLevelText.text 	= pc.Evolution.ToString();

		ActivateVehiclePortrait();

		RefreshUpgradeButton(pc);

		if (m_patrol.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eBulletproof)) 
		{
			m_bulletproofVehicleType.SetActive (true);
		}
		if (m_patrol.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eUndercover)) 
		{
			m_undercoverVehicleType.SetActive (true);
		}
		if (m_patrol.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eSpecial)) 
		{
			m_specialVehicleType.SetActive (true);
		}

		// Each bar is placed between the card database's minimum and maximum car value for that
		// stat.
		Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarSpeed(), 
			                        MonoSingleton<CardDatabase>.Instance.GetMaxCarSpeed(), 
			                        pc.PatrolVehicle.GetStat(EVehicleStat.eTopSpeed), 
									m_speedBarImage);
		Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarWeight(), 
			                        MonoSingleton<CardDatabase>.Instance.GetMaxCarWeight(), 
			                        pc.PatrolVehicle.GetStat(EVehicleStat.eMass), 
									m_weightBarImage);
		Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarHealth(), 
			                        MonoSingleton<CardDatabase>.Instance.GetMaxCarHealth(), 
			                        pc.PatrolVehicle.GetStat(EVehicleStat.eHealth), 
									m_healthBarImage);

		UpdateActivePowerups(pc.PatrolVehicle);
	}

	private void ActivateVehiclePortrait() 
	{
		m_vehiclePortrait.sprite = Resources.Load<Sprite>(m_patrol.PatrolVehicleInstance.GetDefinition().GetBigPortraitPath());
	}

	/// <summary>
	/// All icons are hidden, then one is shown for each supported power-up along with its owned
	/// count from the enhancer stock. The index order follows the field's tooltip, and power-up ids
	/// not listed in the switch show nothing.
	/// </summary>
	private void UpdateActivePowerups(VehicleDef vehicleDef)
	{
		foreach(GameObject item in m_activeIcons)
		{
			item.SetActive(false);
		}

		EEnhancerItemId itemId;
		foreach(int _itemId in vehicleDef.m_supportedPowerUps)
		{
			itemId = (EEnhancerItemId) _itemId;

			switch(itemId)
			{
			case EEnhancerItemId.PuPreCallGoldWatch:
				m_activeIcons[0].SetActive(true);
				m_activeIcons[0].transform.FindChild ("Counter").FindChild ("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(itemId).ToString();
				break;
			case EEnhancerItemId.PuInCallPITManeuver:
				m_activeIcons[1].SetActive(true);
				m_activeIcons[1].transform.FindChild ("Counter").FindChild ("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(itemId).ToString();
				break;
			case EEnhancerItemId.PuPreHonorArmour:
				m_activeIcons[2].SetActive(true);
				m_activeIcons[2].transform.FindChild ("Counter").FindChild ("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(itemId).ToString();
				break;
			case EEnhancerItemId.PuPreBuyCactusSpikes:
				m_activeIcons[3].SetActive(true);
				m_activeIcons[3].transform.FindChild ("Counter").FindChild ("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(itemId).ToString();
				break;
			}
		}
	}

	/// <summary>
	/// Redraws only when a different patrol object is passed, then lets any FTUE trigger container
	/// on this page react as if the page had been entered, using the first transitioner.
	/// </summary>
	public void UpdatePatrol(Patrol newPatrol)
	{
		if(m_patrol != newPatrol)
		{
			m_patrol = newPatrol;
			Refresh();

			FTUETriggerContainer container = GetComponent<FTUETriggerContainer>();
			if(container != null)
				container.OnMenuPageEnter(m_wakeUpTransitioner.GetMenuTransitioner(0));
		}
	}

	/// <summary>
	/// Refreshes the parent first so its banners reflect upgrades or purchases made here, then
	/// hides this page.
	/// </summary>
	public override void OnExit()
	{
		m_parent.Refresh();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Pops this page from the main menu stack, pairing the StackPage call in OnEnter, then exits.
	/// </summary>
	public void DeactivatePage()
	{
		MonoSingleton<MainMenuManager>.Instance.UnstackPage();
		OnExit();
	}

	public void OnGetMoreButtonClicked()
	{
		// Buys the current patrol's fusion material. The callback plays the sound, logs the
		// purchase with m_actionPrice, grants the material, redraws, clears the gatcha animation
		// content list and saves.
		PatrolCardDef fusionMat = (PatrolCardDef) ((PatrolCardDef) m_patrol.GetDefinition()).FusionMaterial;
		MonoSingleton<StoreManager>.Instance.TryToPurchase(null, 0, ScriptLocalization.Get(fusionMat.GetDefName()), fusionMat, delegate()
		{
			MasterAudio.PlaySound(m_onGetMoreSFX);
			MonoSingleton<SwrveEventsManager>.Instance.VehicleObtainedDirectlyEvent(false, m_actionPrice, fusionMat, SwrveEventsManager.EPurchasePlace.eFromMotorpool);
			fusionMat.Grant(null, SwrveEventsManager.EPurchasePlace.eFromMotorpool);
            Refresh();
            MonoSingleton<GatchaAnimationManager>.Instance.m_contentList.Clear();
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
		}
		);
	}

	public void OnUpgradeVehicleButtonClicked()
	{
		MasterAudio.PlaySound(m_onUpgradeSFX);
		MonoSingleton<SwrveEventsManager>.Instance.VehicleUpgradeEvent(m_patrol.GetDefinition() as PatrolCardDef);
		// Upgrade returns the evolved patrol, which replaces the shown one through UpdatePatrol.
		// The effect is switched on afterwards because the refresh inside UpdatePatrol hides it.
		Patrol evolvedPatrol = (Patrol) ((PatrolCardDef) m_patrol.GetDefinition()).Upgrade(m_patrol);
		UpdatePatrol(evolvedPatrol);
		m_onUpgradeEffect.SetActive(true);
		m_onUpgradeEffectAnim.Play();
	}
}
