using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Host.Wiring;

namespace Host
{
	// The player's patrol car scene, loaded additively by SceneLayerLoadManager by VehicleDef.VehiclePrefabPath: the car,
	// the follow camera and the in-mission HUD (CarUserControl calls HUDManager every step from the first). The power-up
	// buttons (SoftPauseManager, whose Start reads the car and the TrafficManager) come in the layer scene c_hudScene,
	// listed after the city.
	public static class PlayerCar
	{
		public const string c_carScene = "PlayerCar";

		public const string c_hudScene = "PlayerHUD";

		// GameManager.m_nearMissPrefab: Resources.Load<GameObject>(c_nearMissPrefab).
		public const string c_nearMissPrefab = "Prefabs/NearMiss";

		public static void Register()
		{
			Engine.RegisterScene(c_carScene, BuildScene);
			Engine.RegisterScene(c_hudScene, BuildPowerUps);
			Engine.RegisterPrefab(c_nearMissPrefab, BuildNearMiss);
		}

		// The zone around the car that traffic passing close by crosses (NearMiss on the car reads its messages).
		private static void BuildNearMiss(GameObject zone)
		{
			zone.layer = LayerMask.NameToLayer(GameConstants.c_LayerNearMiss);
			BoxCollider box = zone.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.center = new Vector3(0f, 0.75f, 0f);
			box.size = new Vector3(6f, 1.5f, 7f);
		}

		private static void BuildScene()
		{
			BuildCar(new GameObject("PlayerCar"));
			BuildHud();
		}

		// The car: tag and layer Player, a body that only turns by MoveRotation, its box collider, physics,
		// health, ramming, the user control (touch steering) and the near-miss detector.
		private static void BuildCar(GameObject car)
		{
			car.tag = "Player";
			car.layer = LayerMask.NameToLayer(GameConstants.c_LayerNamePlayer);
			Rigidbody body = car.AddComponent<Rigidbody>();
			body.mass = 1500f;
			body.constraints = RigidbodyConstraints.FreezeRotation;
			BoxCollider box = car.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 0.75f, 0f);
			box.size = new Vector3(2f, 1.5f, 4.5f);
			car.AddComponent<HealthController>();
			car.AddComponent<RammingController>();
			car.AddComponent<CarController>();
			CarUserControl control = car.AddComponent<CarUserControl>();
			foreach (string effect in new[] { "m_dustParticleSystemPrefab", "m_normalHitFXPrefab", "m_pitHitFXPrefab", "m_superPitHitFXPrefab", "m_shotAtPlayerVFXPrefab" })
			{
				Set(control, effect, Prefab(effect.Substring(2), typeof(ParticleSystem)));
			}
			((GameObject)Get(control, "m_speedyFX")).SetActive(false);
			car.AddComponent<NearMiss>();
			new GameObject("SkidmarksManager").AddComponent<SkidmarksManager>();
		}

		// The follow camera (MainCamera) and the HUD with its timer, respect popups, pause menu and quit confirmation.
		private static void BuildHud()
		{
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<SmoothFollowcam>();

			GameObject hudObject = new GameObject("HUD", typeof(RectTransform));
			((RectTransform)hudObject.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
			HUDManager hud = hudObject.AddComponent<HUDManager>();
			Set(hud, "m_timer", Child(hudObject, "Timer").AddComponent<HUDTimer>());
			Set(hud, "m_surpiseEndingSignalContainer", Child(hudObject, "SurpriseEndingSignals").AddComponent<SurpriseEndingContainer>());
			GameObject[] arrows = new GameObject[3];
			for (int i = 0; i < arrows.Length; i++)
			{
				arrows[i] = Child(hudObject, "FeedbackArrow" + i);
			}
			Set(hud, "m_feedbackArrows", arrows);

			foreach (string popup in new[] { "m_respectEarnedPrefab", "m_respectLostPrefab" })
			{
				GameObject prefab = Prefab(popup.Substring(2), typeof(Animation));
				using (Engine.PrefabScope())
				{
					Child(prefab, "Text").AddComponent<Text>();
					Child(prefab, "Label").AddComponent<Text>();
				}
				Set(hud, popup, prefab);
			}
			((Component)Get(hud, "m_respectPoints")).gameObject.AddComponent<Animation>();
			Set(hud, "m_invinsibleFXPrefab", Prefab("InvincibleFX"));
			Object.DestroyImmediate(hud.m_triggerSpikePrefab);
			hud.m_triggerSpikePrefab = Resources.Load<GameObject>(TrafficCity.c_spikeStrip);

			GameObject pauseMenu = ((GameObject)Get(hud, "m_pauseMenu"));
			pauseMenu.name = "PauseMenu";
			Button(pauseMenu, "ResumeButton").onClick.AddListener(hud.ResumeGame);
			Button(pauseMenu, "QuitButton").onClick.AddListener(hud.OpenConfirmation);
			pauseMenu.SetActive(false);
			GameObject quitMenu = ((GameObject)Get(hud, "m_quitConfirmationMenu"));
			quitMenu.name = "QuitConfirmation";
			DismissablePopupHandler quitHandler = quitMenu.AddComponent<DismissablePopupHandler>();
			Button(quitMenu, "YesButton").onClick.AddListener(hud.QuitConfirmation);
			Button(quitMenu, "NoButton").onClick.AddListener(quitHandler.OnCancelButtonClicked);
			quitMenu.SetActive(false);
		}

		// The power-up buttons and the pause button (SoftPauseManager), wired to the HUD of the car scene.
		private static void BuildPowerUps()
		{
			HUDManager hud = HUDManager.Instance;
			GameObject powerUps = new GameObject("SoftPause");
			SoftPauseManager softPause = powerUps.AddComponent<SoftPauseManager>();
			Set(hud, "m_softPause", softPause);
			Button(powerUps, "ButtonPAUSE").onClick.AddListener(hud.PauseGame);
			Label(((Component)Get(softPause, "m_goldWatchButton")), "GoldWatchButton");
			Label(((Component)Get(softPause, "m_spikesButton")), "SpikesButton");
			Label(((Component)Get(softPause, "m_armorButton")), "HonorArmorButton");
			Label(((Component)Get(softPause, "m_superPitButton")), "PitManeuverButton");
			Label(((Component)Get(softPause, "m_spikesCanvasGroup")), "SpikesProgress");
			Label(((Component)Get(softPause, "m_superPitManeuverCanvasGroup")), "PitManeuverProgress");
			foreach (string hidden in new[] { "m_goldWatchButton", "m_spikesButton", "m_armorButton", "m_superPitButton", "m_spikesCanvasGroup", "m_superPitManeuverCanvasGroup" })
			{
				((Component)Get(softPause, hidden)).gameObject.SetActive(false);
			}
		}

		private static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}

		// A prefab (outside the world; Instantiate and the pools make live copies) with those components.
		private static GameObject Prefab(string name, params System.Type[] components)
		{
			using (Engine.PrefabScope())
			{
				return new GameObject(name, components);
			}
		}

		// A button with its label (SoftPauseManager shows the stock in it).
		private static Button Button(GameObject parent, string name)
		{
			Button button = Child(parent, name).AddComponent<Button>();
			Label(button, name);
			return button;
		}

		// Names a serialized placeholder and gives it a label.
		private static void Label(Component placeholder, string name)
		{
			placeholder.gameObject.name = name;
			Child(placeholder.gameObject, "Text").AddComponent<Text>();
		}
	}
}
