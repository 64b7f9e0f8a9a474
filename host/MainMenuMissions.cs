using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.MainMenuStore;
using static Host.Wiring;

namespace Host
{
	// The drive-mission pages of the main menu: the district map's pin parent ("PinsContainer"), DriveMissionManager with
	// one pin prefab per mission kind, the briefing page ("MissionBriefing") and the patrol selection page.
	public static class MainMenuMissions
	{
		private static readonly string[] s_pins = { "Pursuit", "Intimidate", "Waypoint", "TimeAttack", "Escort", "Collect", "TreasureHunt", "Training", "Disposal", "Race", "IllegalRace" };

		public static void Build(Transform pages)
		{
			new GameObject("PinsContainer");
			DriveMissionSetupPage setup = Page<DriveMissionSetupPage>(pages, "MissionBriefing");
			string[,] powerUps = { { "m_cleanupButton", "CleanUp", "PowerUpPreCallCleanUpCrew" }, { "m_helicopterButton", "Helicopter", "PowerUpPreCallHelicopter" }, { "m_trafficHackButton", "TrafficHack", "PowerUpPreCallTrafficHack" } };
			for (int i = 0; i < 3; i++)
			{
				Button button = (Button)Get(setup, powerUps[i, 0]);
				button.name = powerUps[i, 1];
				Child<Text>(button.transform, "Counter");
				Inactive(button.gameObject, "Active", "Idle", "Buy");
				button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), setup, powerUps[i, 2]));
			}
			Child<Transform>((Transform)Get(setup, "m_patrolSelectButtonContainerT"), "Selected");
			Child<Button>(setup.transform, "Confirm").onClick.AddListener(() => setup.OnConfirmButtonPressed(null));
			Child<Button>(setup.transform, "Back").onClick.AddListener(setup.OnBackButtonClicked);

			DriveMissionSelectedVehicleButton patrol = Child<DriveMissionSelectedVehicleButton>(setup.transform, "SelectedPatrol");
			patrol.gameObject.AddComponent<Button>().onClick.AddListener(setup.OnPatrolSelectionButtonClicked);
			Set(patrol, "m_rarityFrame", Frames(patrol.transform, "Bronze", "Silver", "Gold"));
			GameObject[] icons = Frames(patrol.transform, "Watch", "Pit", "Shield", "Spike");
			foreach (GameObject icon in icons)
			{
				Child<Text>(Child<Transform>(icon.transform, "Counter"), "Label");
			}
			Set(patrol, "m_activeIcons", icons);
			Set(setup, "m_vehicleButton", patrol);

			DriveMissionPatrolSelectionPage selection = Child<DriveMissionPatrolSelectionPage>(pages, "PatrolSelection");
			MenuTransitionerContainer mtc = Child<MenuTransitionerContainer>(setup.transform, "PatrolSelectionTransitions");
			Set(mtc, "m_menuTransitioners", new[] { Transitioner(selection.gameObject, null), Transitioner(null, selection.gameObject), Transitioner(null, selection.gameObject) });
			Set(selection, "m_wakeUpTransitioner", mtc);
			Set(selection, "m_patrolBannerPrefab", Get(pages.Find("Precinct").GetComponent<PrecintMenuPage>(), "m_patrolBannerPrefab"));
			Child<Button>(selection.transform, "Back").onClick.AddListener(selection.OnBackButtonClicked);
			selection.gameObject.SetActive(false);
			Set(setup, "m_patrolSelectionPage", selection);

			DriveMissionManager manager = new GameObject("DriveMissionManager").AddComponent<DriveMissionManager>();
			Set(manager, "m_driveMissionSetupPage", setup);
			string[] fields = { "m_pursuitButtonPrefab", "m_intimidateButtonPrefab", "m_waypointButtonPrefab", "m_timeAttackButtonPrefab", "m_escortButtonPrefab", "m_collectorButtonPrefab", "m_treasureHuntButtonPrefab", "m_trainingButtonPrefab", "m_disposalButtonPrefab", "m_raceButtonPrefab", "m_illegalRaceButtonPrefab" };
			for (int i = 0; i < fields.Length; i++)
			{
				Set(manager, fields[i], Pin(s_pins[i], setup.gameObject));
			}
		}

		// A pin prefab: child 0 glows (an Animation), its button stores the mission in the context and plays transitioner 0,
		// which shows the briefing page; DriveMissionManager refreshes and enters the page when it ends.
		private static DriveMissionButton Pin(string name, GameObject briefing)
		{
			using (Engine.PrefabScope())
			{
				GameObject go = new GameObject(name);
				Child<Animation>(go.transform, "Glow");
				MenuTransitionerContainer mtc = go.AddComponent<MenuTransitionerContainer>();
				Set(mtc, "m_menuTransitioners", new[] { Transitioner(briefing, null) });
				DriveMissionButton pin = go.AddComponent<DriveMissionButton>();
				go.AddComponent<Button>().onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), pin, typeof(MainMenuMissions).GetMethod(nameof(Press))));
				return pin;
			}
		}

		// What the pin's button does (bound to the pin, so that each instantiated pin presses itself).
		public static void Press(DriveMissionButton pin)
		{
			pin.UpdateContext();
			pin.GetComponent<MenuTransitionerContainer>().OnEnter(0);
		}

		private static MenuTransitionerContainer.MenuTransitioner Transitioner(GameObject activate, GameObject deactivate)
		{
			return MainMenuScene.Transitioner(new[] { MainMenuScene.Item(0f, activate, deactivate) });
		}

		private static GameObject[] Frames(Transform parent, params string[] names)
		{
			GameObject[] frames = new GameObject[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				frames[i] = Child<Transform>(parent, names[i]).gameObject;
			}
			return frames;
		}
	}
}
