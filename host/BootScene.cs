using UnityEngine;
using UnityEngine.UI;
using static Host.MainMenuStore;
using static Host.Wiring;

namespace Host
{
	// Scene 1, the boot scene (GameManager, BootManager and the managers that live through the whole game),
	// and the "loading" scene.
	public static class BootScene
	{
		// The project's user layers (Unity's tag manager), from layer 8 on. The last, which the code does not name, holds the
		// pickups and goals whose triggers take whatever enters them: in the physics settings only the player's car meets it.
		private static readonly string[] s_layers = { "Player", "NPC", "Ragdoll", "NPC AI", "Floor", "SurpriseEndingTrigger", "ParkedNPC",
			"PlayerDead", "SuspectDead", "GripInfo", "GoalElement", "MoveToGoalElement", "NearMiss", c_playerTriggerLayer };

		public const string c_playerTriggerLayer = "PlayerTrigger";

		private static readonly string[] s_districts = { "Downtown", "Suburbs", "Industrial", "Port" };

		public static void Build()
		{
			for (int i = 0; i < s_layers.Length; i++)
			{
				LayerMask.SetLayerName(8 + i, s_layers[i]);
			}
			for (int layer = 0; layer < 32; layer++)
			{
				if (layer != LayerMask.NameToLayer(GameConstants.c_LayerNamePlayer))
				{
					Physics.IgnoreLayerCollision(LayerMask.NameToLayer(c_playerTriggerLayer), layer);
				}
			}
			// Managers first: GameManager starts last, once the save's subscribers have started.
			GameObject managers = new GameObject("Managers");
			managers.AddComponent<PlayerStatsManager>();
			managers.AddComponent<EnhancerItemStock>();
			managers.AddComponent<PatrolCardStock>();
			managers.AddComponent<EnhancerItemStateManager>();
			MainMenuPopups.SetupPopupDisplayManager(managers.AddComponent<PopupDisplayManager>());
			managers.AddComponent<AudioManager>();
			managers.AddComponent<AchievementManager>();
			managers.AddComponent<DailyRewardsManager>();
			managers.AddComponent<CardSystem.CardDatabase>();
			managers.AddComponent<SwrveEventsManager>();
			managers.AddComponent<SwrveIntegration>();
			managers.AddComponent<PauseManager>();
			managers.AddComponent<LoadHelper>();
			BuildGatchaBox();

			BootManager boot = new GameObject("BootManager").AddComponent<BootManager>();
			Child<Text>(Named(boot, "m_loadingCanvas", "Loading").transform, "LoadingText").text = "Loading...";
			Set(boot, "m_splashScreenSequence", new[] { Splash("Splash_Sellaria", "Sellaria"), Splash("Splash_PolicePatrol", "Police Patrol") });

			GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
			JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Boot/GameManager").text, game);
			GameManager.DistrictSuspectConfig[] criminals = (GameManager.DistrictSuspectConfig[])Get(game, "m_criminalsPrefabs");
			for (int i = 0; i < criminals.Length; i++)
			{
				criminals[i].m_criminalsPrefabs = Resources.Load<TextAsset>("Boot/Criminals_" + s_districts[i]);
			}
			game.m_nearMissPrefab = Resources.Load<GameObject>(PlayerCar.c_nearMissPrefab);
			game.m_powerUpConfig = Resources.Load<PowerUpConfig>("Boot/PowerUpConfig");
		}

		public static void BuildLoading()
		{
			Child<Text>(new GameObject("LoadingScene").transform, "Text").text = "Loading...";
		}

		// A splash item: an inactive screen with a title, shown for 1.5 s.
		private static SplashScreenSequenceItem Splash(string name, string title)
		{
			GameObject screen = new GameObject(name);
			Child<Text>(screen.transform, "Title").text = title;
			screen.SetActive(false);
			return new SplashScreenSequenceItem { m_objectToActivate = screen, m_timeToDisplay = 1.5f };
		}

		// The gatcha box: a background, the box with its content text and the "GatchaOK" button that closes it.
		private static void BuildGatchaBox()
		{
			GatchaAnimationManager gatcha = new GameObject("GatchaAnimationManager").AddComponent<GatchaAnimationManager>();
			((GameObject)Get(gatcha, "m_background")).SetActive(false);
			GameObject box = (GameObject)Get(gatcha, "m_box");
			Named(gatcha, "m_contentText", "Content").transform.SetParent(box.transform, false);
			Child<Button>(box.transform, "GatchaOK").onClick.AddListener(gatcha.CloseBox);
			box.SetActive(false);
		}

		// The daily rewards page (for the MainMenu scene): "DAY n", the days grid and the two packs; "DailyOK" finishes it.
		public static DailyRewardsPage BuildDailyRewardsPage(Transform pages)
		{
			DailyRewardsPage page = Page<DailyRewardsPage>(pages, "DailyRewards", 0);
			Named(page, "m_dailyRewardDayText", "Day");
			Transform grid = (Transform)Get(page, "m_dayGridT");
			grid.name = "Days";
			Transform texts = Child<Transform>(grid, "Day_text");
			for (int day = 1; day <= 7; day++)
			{
				Child<Text>(texts, "Day" + day);
				Transform counter = Child<Animation>(grid, "counter_day" + day).transform;
				Child<Transform>(counter, "Ready").gameObject.SetActive(false);
			}
			Named(page, "m_regularPack", "RegularPack");
			Named(page, "m_premiumPack", "PremiumPack");
			Child<Button>(page.transform, "DailyOK").onClick.AddListener(page.Finish);
			return page;
		}
	}
}
