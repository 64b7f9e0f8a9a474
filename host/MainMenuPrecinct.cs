using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.MainMenuStore;
using static Host.Wiring;

namespace Host
{
	// The precinct pages of the main menu (owned patrols, patrol details) and the patrol banner prefab.
	public static class MainMenuPrecinct
	{
		public static void Build(Transform pages)
		{
			PatrolDetailedInfoPage details = Page<PatrolDetailedInfoPage>(pages, "PatrolDetails", 0);
			Inactive((GameObject)Get(details, "m_framesContainer"), "Bronze", "Silver", "Gold");
			Named(details, "m_discountPercentageText", "Discount", "DiscountBox");
			Button getMore = (Button)Get(details, "m_getMoreButton");
			getMore.name = "GetMore";
			getMore.onClick.AddListener(details.OnGetMoreButtonClicked);
			Child<Text>(Child<Transform>(getMore.transform, "price"), "Price_Label");
			Button upgrade = (Button)Get(details, "m_upgradeButton");
			upgrade.name = "Upgrade";
			Child<Text>(Child<Transform>(upgrade.transform, "Price_Label"), "Price_Label");
			GameObject[] icons = new GameObject[4];
			string[] iconNames = { "Watch", "Pit", "Shield", "Spike" };
			for (int i = 0; i < icons.Length; i++)
			{
				icons[i] = Child<Transform>(details.transform, iconNames[i]).gameObject;
				Child<Text>(Child<Transform>(icons[i].transform, "Counter"), "Label");
			}
			Set(details, "m_activeIcons", icons);
			MainMenuScene.Button(details.transform, "Repair", details.TryToRepair);
			MainMenuScene.Button(details.transform, "Back", details.DeactivatePage);

			PrecintMenuPage precinct = Page<PrecintMenuPage>(pages, "Precinct", 3);
			Named(precinct, "m_officersGrid", "Grid");
			Set(precinct, "m_patrolDetailedInfoPage", details);
			PatrolBannerButton banner = Prefab<PatrolBannerButton>("PatrolBanner").GetComponent<PatrolBannerButton>();
			using (Engine.PrefabScope())
			{
				Inactive((GameObject)Get(banner, "m_framesContainer"), "Frame_Bronze", "Frame_Silver", "Frame_Gold", "Frame_Blocked");
				foreach (string field in new[] { "m_iconUndercover", "m_iconBulletproof", "m_iconSpecial", "m_newLabel", "m_fullBarShineEffectGameObject", "m_maxLevelBar" })
				{
					((GameObject)Get(banner, field)).SetActive(false);
				}
			}
			MainMenuScene.Swap(precinct, "m_patrolBannerPrefab", banner.gameObject);
		}
	}
}
