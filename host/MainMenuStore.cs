using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Wiring;

namespace Host
{
	// The store pages of the main menu (store tab, purchase confirmations, boosts, inventory), the store's managers and
	// the prefabs its pages instantiate; plus the small wiring helpers the menu builders share.
	public static class MainMenuStore
	{
		private static readonly string[] s_powerUps = { "Spikes", "Helicopter", "PIT", "TrafficLight", "HonorArmour", "CleanUp", "GoldWatch" };

		public static void Build(Transform pages)
		{
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			StoreManager store = new GameObject("StoreManager").AddComponent<StoreManager>();
			new GameObject("BoostsManager").AddComponent<BoostsManager>();

			GenericPopupHandler popup = Page<GenericPopupHandler>(pages, "StorePopup", 0);
			Named(popup, "m_titleText", "Title");
			Named(popup, "m_descriptionText", "Description");
			Named(popup, "m_okButton", "OK");
			Named(popup, "m_cancelButton", "Cancel");
			Set(store, "m_purchaseGenericPopupHandler", popup);
			Set(store, "m_purchaseConfirm", ConfirmPage<SinglePurchaseConfirmPage>(pages, "PurchaseConfirm"));

			MultiPurchaseConfirmPage multi = ConfirmPage<MultiPurchaseConfirmPage>(pages, "MultiPurchaseConfirm");
			PatrolContainer patrol = Child<PatrolContainer>(multi.transform, "Patrol");
			Inactive((GameObject)Get(patrol, "m_framesContainer"), "Frame_Bronze", "Frame_Silver", "Frame_Gold");
			Set(multi, "m_patrolBanner", patrol);
			Set(multi, "m_powerUpContainer", Child<PowerUpContainer>(multi.transform, "PowerUp"));
			Set(store, "m_multiPurchaseConfirm", multi);

			StorePage storePage = Page<StorePage>(pages, "Store");
			Child<Transform>(Child<Transform>(storePage.transform, "SpecialOffers"), "Items");
			PatrolBuyPageContributor deals = Child<PatrolBuyPageContributor>(storePage.transform, "DailyDeals");
			Child<Transform>(deals.transform, "Items");
			MainMenuScene.Swap(deals, "m_buyItemPrefab", PatrolOfferPrefab());
			PowerUpBuyPageContributor powerUps = Child<PowerUpBuyPageContributor>(storePage.transform, "PowerUps");
			foreach (string field in new[] { "m_helicopter", "m_traffic", "m_cleanUpCrew", "m_pitManeuver", "m_spikes", "m_honorArmor", "m_goldWatch" })
			{
				Set(powerUps, field, Child<Button>(powerUps.transform, char.ToUpper(field[2]) + field.Substring(3)).gameObject.AddComponent<PowerupBuyButton>());
			}
			CurrencyBuyPageContributor packs = Child<CurrencyBuyPageContributor>(storePage.transform, "Packs");
			Child<Transform>(packs.transform, "Items");
			MainMenuScene.Swap(packs, "m_buyItemPrefab", Prefab<CurrencyBuyButton>("PackOffer"));
			Set(storePage, "m_contributors", new AbstractBuyPageContributor[] { deals, powerUps, packs });
			RedeemCodeHandler redeem = Child<RedeemCodeHandler>(storePage.transform, "Redeem");
			MainMenuScene.Button(redeem.transform, "EnterCode", redeem.OpenKeyboard);
			MainMenuScene.Button(redeem.transform, "RedeemCode", redeem.RedeemCode);

			BoostsPurchasePage boosts = Page<BoostsPurchasePage>(pages, "Boosts");
			Boost(boosts, "m_expBoost", "XP", EEnhancerItemId.BstBadgeOfHonor);
			Boost(boosts, "m_currencyBoost", "Currency", EEnhancerItemId.BstBankroll);
			Boost(boosts, "m_repairBoost", "Repair", EEnhancerItemId.BstGoodHealth);

			InventoryInfoPage inventory = Page<InventoryInfoPage>(pages, "Inventory");
			InventoryInfoPage.powerUpd[] counts = new InventoryInfoPage.powerUpd[s_powerUps.Length];
			for (int i = 0; i < counts.Length; i++)
			{
				Transform item = Child<Transform>(inventory.transform, s_powerUps[i]);
				counts[i] = new InventoryInfoPage.powerUpd { m_powerUpName = s_powerUps[i], m_on = Child<Transform>(item, "On").gameObject, m_off = Child<Transform>(item, "Off").gameObject };
				counts[i].m_amountOn = Child<Text>(counts[i].m_on.transform, "Amount");
				counts[i].m_amountOff = Child<Text>(counts[i].m_off.transform, "Amount");
			}
			Set(inventory, "m_powerUps", counts);

			MainMenuScene.Button(storePage.transform, "BoostsButton", () => MainMenuManager.Instance.EnterPage(boosts));
			MainMenuScene.Button(storePage.transform, "InventoryButton", () => MainMenuManager.Instance.EnterPage(inventory));
		}

		// A purchase confirmation page: "Confirm" and "Back" buttons, the price label inside the box its page hides.
		private static T ConfirmPage<T>(Transform pages, string name) where T : PurchaseConfirmPage
		{
			T page = Page<T>(pages, name);
			Named(page, "m_confirmButton", "Confirm");
			Named(page, "m_priceLabel", "Price", "PriceBox");
			MainMenuScene.Button(page.transform, "Back", page.OnBackButtonClicked);
			return page;
		}

		// One boost of the boosts page: its button, time, stock and in-use banner grouped under NAME.
		private static void Boost(BoostsPurchasePage page, string field, string name, EEnhancerItemId type)
		{
			object boost = Get(page, field);
			Set(boost, "BoostType", type);
			Transform group = Child<Transform>(page.transform, name);
			foreach (string part in new[] { "ActivateButton", "TimeLeft", "Stock", "InUseBanner" })
			{
				Named(boost, part, part).transform.SetParent(group, false);
			}
			Named(boost, "InUseBanner", "InUseBanner").SetActive(false);
		}

		private static GameObject PatrolOfferPrefab()
		{
			PatrolBuyButton offer = Prefab<PatrolBuyButton>("PatrolOffer").GetComponent<PatrolBuyButton>();
			using (Engine.PrefabScope())
			{
				Inactive(((Transform)Get(offer, "m_framesContainerT")).gameObject, "Bronze", "Silver", "Gold");
				Named(offer, "m_amountText", "Amount", "AmountBox");
				Named(offer, "m_discountLabelText", "Discount", "DiscountBox");
				Named(offer, "m_maxedOutButton", "Maxed").SetActive(false);
			}
			return offer.gameObject;
		}

		// A menu page, inactive until entered, with its MenuTransitionerContainer: transitioner 0 enters (nothing to
		// play), the others leave (they deactivate the page).
		internal static T Page<T>(Transform pages, string name, int transitioners = 2) where T : Component
		{
			T page = Child<T>(pages, name);
			if (transitioners > 0)
			{
				MenuTransitionerContainer mtc = page.gameObject.AddComponent<MenuTransitionerContainer>();
				MenuTransitionerContainer.MenuTransitioner[] list = new MenuTransitionerContainer.MenuTransitioner[transitioners];
				for (int i = 0; i < transitioners; i++)
				{
					list[i] = MainMenuScene.Transitioner(i == 0 ? new TransitionItem[0] : new[] { MainMenuScene.Item(0f, null, page.gameObject) });
				}
				Set(mtc, "m_menuTransitioners", list);
				if (page is AbstractMenuPage)
				{
					Set(page, "m_wakeUpTransitioner", mtc);
				}
			}
			page.gameObject.SetActive(false);
			return page;
		}

	}
}
