using PoolSystem;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using static Host.Wiring;

namespace Host
{
	// The district bootstrap scenes ("<name>.ANDROID": SceneLayerLoadManager, the world root and the mission's scene
	// managers), their layer scenes (the district's city, PlayerCar's HUD, the mission UI) and the mission prefabs.
	public static class DistrictScenes
	{
		private static readonly string[] s_districts = { "Downtown", "Suburbs", "Industrial", "Port" };

		public const string c_missionUIScene = "MissionUI";

		public static void Register()
		{
			TrafficCity.Register();
			PlayerCar.Register();
			foreach (string district in s_districts)
			{
				string name = district;
				Engine.RegisterScene(name + ".ANDROID", () => BuildBootstrap(name));
				Engine.RegisterScene(name + "_City", () => TrafficCity.BuildCity(name));
			}
			Engine.RegisterScene(c_missionUIScene, BuildMissionUI);
			MissionPrefabs.Register();
		}

		private static void BuildBootstrap(string district)
		{
			GameObject world = new GameObject("World");
			new GameObject("PathDisplayer").AddComponent<PathDisplayer>().transform.SetParent(world.transform, false);
			new GameObject("PoolManager").AddComponent<PoolManager>();
			new GameObject("ActivatorManager").AddComponent<ActivatorManager>();
			MainMenuPopups.BuildDialogPopupManager(world.transform);
			RandomDecalsManager decals = Child<RandomDecalsManager>(world.transform, "RandomDecals");
			decals.transform.position = new Vector3(-10f, 0f, -10f);
			using (Engine.PrefabScope())
			{
				Set(decals, "m_decalPrefabs", new[] { new GameObject("Decal") });
			}
			SceneLayerLoadManager loader = new GameObject("SceneLayerLoadManager").AddComponent<SceneLayerLoadManager>();
			loader.SetLayerLoadInfos(new[]
			{
				Layer(district + "_City", "Roads", "World"),
				Layer(PlayerCar.c_hudScene, "SoftPause", "HUD"),
				Layer(c_missionUIScene, c_missionUIScene, "HUD")
			});
		}

		private static SceneLayerLoadManager.LayerLoadInfo Layer(string scene, string layer, string parent)
		{
			return new SceneLayerLoadManager.LayerLoadInfo { m_layerSceneName = scene, m_layerName = layer, m_parentGameObjectName = parent };
		}

		// The objective start popup, the win and fail tallies (wired to the HUD built before this layer).
		private static void BuildMissionUI()
		{
			Transform ui = new GameObject(c_missionUIScene).transform;
			MissionObjectiveStartPopUp popup = Child<MissionObjectiveStartPopUp>(ui, "ObjectiveStartPopup");
			GameObject description = (GameObject)Get(popup, "m_ObjectivePopup");
			description.name = "ObjectiveDescription";
			Set(description.AddComponent<MenuTransitionerContainer>(), "m_menuTransitioners", new[] { MainMenuScene.Transitioner(new TransitionItem[0]) });
			using (Engine.PrefabScope())
			{
				GameObject heli = new GameObject("HelicopterDecal");
				Child<MeshRenderer>(heli.transform, "Helicopter");
				Set(popup, "m_helicopterDecalPrefab", heli.AddComponent<HelicopterDecalHandler>());
			}

			HUDManager hud = HUDManager.Instance;
			DriveMissionTallyPage win = Child<DriveMissionTallyPage>(ui, "WinTally");
			win.gameObject.AddComponent<Animation>();
			// Continue shows with the tally's out animation (transitioner 1), once the reward offer is known.
			GameObject next = MainMenuScene.Button(win.transform, "Continue", hud.GoToMainMenuFromWin).gameObject;
			next.SetActive(false);
			MenuTransitionerContainer winMtc = win.gameObject.AddComponent<MenuTransitionerContainer>();
			Set(winMtc, "m_menuTransitioners", new[] { Timed(0.5f), MainMenuScene.Transitioner(new[] { MainMenuScene.Item(0f, next, null) }), Timed(0.5f) });
			Set(win, "m_wakeUpTransitioner", winMtc);
			MenuTransitionerContainer captured = Child<MenuTransitionerContainer>(ui, "CriminalCaptured");
			Set(captured, "m_menuTransitioners", new[] { Timed(1f) });
			Set(win, "m_criminalCapturedMTC", captured);
			captured.gameObject.SetActive(false);
			((GameObject)Get(win, "m_rankUpBox")).SetActive(false);
			win.gameObject.SetActive(false);

			DriveMissionFailTallyPage fail = Child<DriveMissionFailTallyPage>(ui, "FailTally");
			Button retry = (Button)Get(fail, "m_retryButton");
			retry.name = "Retry";
			Child<Text>(retry.transform, "Price");
			MainMenuScene.Button(fail.transform, "Menu", hud.GoToMainMenuFromLose);
			fail.gameObject.SetActive(false);

			// The HUD parts the objectives use: the "done/total" counter and the arrows (child 0 scales with the distance).
			GameObject counter = (GameObject)Get(hud, "m_descriptionNotification");
			if (counter.GetComponent<Text>() == null)
			{
				counter.name = "ObjectiveCounter";
				counter.AddComponent<Text>();
			}
			foreach (string arrow in new[] { "m_imgSuspectArrow", "m_imgGreenArrow" })
			{
				Transform t = (Transform)Get(hud, arrow);
				if (t.childCount == 0)
				{
					Child<Transform>(t, "Arrow");
				}
			}
			Set(hud, "m_missionCompleteTally", win);
			Set(hud, "m_missionFailedTally", fail);

			// The mission's star and health pickups, spawned on the roads by the city's TrafficManager.
			TrafficManager traffic = TrafficManager.Instance;
			Object.DestroyImmediate(traffic.m_missionReward);
			Object.DestroyImmediate(traffic.m_missionHealthObject);
			using (Engine.PrefabScope())
			{
				traffic.m_missionReward = Pickup("Star").AddComponent<MissionPrizeTrigger>().gameObject;
				traffic.m_missionReward.layer = LayerMask.NameToLayer(BootScene.c_playerTriggerLayer);
				PlayerBonus health = Pickup("HealthPickup").AddComponent<PlayerBonus>();
				Set(health, "m_healthBonus", 25);
				traffic.m_missionHealthObject = health.gameObject;
			}
		}

		private static GameObject Pickup(string name)
		{
			GameObject go = new GameObject(name);
			SphereCollider sphere = go.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = 2f;
			return go;
		}

		private static MenuTransitionerContainer.MenuTransitioner Timed(float seconds)
		{
			return MainMenuScene.Transitioner(new[] { MainMenuScene.Item(seconds, null, null) });
		}
	}
}
