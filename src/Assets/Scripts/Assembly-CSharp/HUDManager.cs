/*
 * Runs the in-mission HUD as a singleton: Start subscribes to MissionHandler's completion and
 * failure events, and DoOnDestroy removes those subscriptions. Each Update checks the Escape key
 * for back navigation and steps the audio pitch toward m_targetPitch. Once an objective and a
 * player transform exist, Update also redraws the steering wheel, the speed arrows and the timer.
 * World positions are mapped to canvas coordinates by ProjectPointToScreen, which places pooled
 * respect popups and intimidate timers. The win, lose and quit exits update district streaks,
 * crime rate and gacha rewards before GoToMainMenu saves and loads the menu.
 * RegisterCurrentObjective must run before the per-objective work, because it caches the car
 * control and the steering centre that CarDirection reads.
 */
using System.Collections;
using System.Collections.Generic;
using CardSystem;
using DarkTonic.MasterAudio;
using PoolSystem;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using I2.Loc;


/// <summary>
/// Displays all needed information in the HUD during the game.
/// The information includes time left, speedometer data, descriptions and messages.
/// </summary>
public class HUDManager : MonoSingleton<HUDManager> {
	/// <summary>
	/// To be used in degrees in a vector rotation this value represents
	/// 1 radian.
	/// </summary>
	private const float m_radToDegree = 180f/Mathf.PI;

	private const float sqrMindDif = 0;

	/// <summary>
	/// Squared distance at which ArrowCalcHudIndicator's arrow scale bottoms out at 1; 10000
	/// corresponds to 100 world units.
	/// </summary>
	private const float sqrMaxDif = 10000;

	/// <summary>
	/// Clip name played on pooled earned-respect popups.
	/// </summary>
	private const string c_scoreAddAnim = "RespectEarnedAnim";

	/// <summary>
	/// Clip name played on pooled lost-respect popups.
	/// </summary>
	private const string c_scoreMinusAnim = "RespectLossAnim";

	[SerializeField] private DriveMissionTallyPage m_missionCompleteTally;

	[SerializeField] private DriveMissionFailTallyPage m_missionFailedTally;

	[SerializeField] private GameObject m_steeringWheel;
	[SerializeField] private RectTransform m_userFeedback;

	[SerializeField] public Text m_speedometer;
	[SerializeField] public Image m_speedometerImage;

	[SerializeField] private HUDTimer m_timer;
	[SerializeField] private Button m_timeCheatButton;

	[SerializeField] private Transform m_imgSuspectArrow;
	[SerializeField] private Transform m_imgGreenArrow;

	[SerializeField] private GameObject m_descriptionNotification;


	[SerializeField] private Transform m_ArrowAnchor;

	[SerializeField] private Image m_healthBarBlue;
	[SerializeField] private Image m_healthBarRed;
	[SerializeField] private Animation m_damageAnim;

    [SerializeField] private Text m_respectPoints;

	public GameObject m_invinsibleFXPrefab;

	[SerializeField] private GameObject m_pauseMenu;
	[SerializeField] private GameObject m_quitConfirmationMenu;
	[SerializeField] private SoftPauseManager m_softPause;

	/// <summary>
	/// RefreshFeedbackArrows enables a prefix of this array, so index 0 lights first and the last
	/// index lights only at full speed.
	/// </summary>
	[SerializeField]
	[Tooltip("Add in order of appearance")]
	private GameObject[] m_feedbackArrows;
	/// <summary>
	/// Radius span covered by one feedback arrow; with 5 arrows it is (500 - 285) / 5 = 43.
	/// </summary>
	private float       m_arrowshift;
	/// <summary>
	/// Length of the currently active prefix of m_feedbackArrows, so only the difference from the
	/// new count is toggled.
	/// </summary>
	private int         m_activeArrows;
    private Animation   m_respectPointsAnim;

	[SerializeField] private AudioMixer m_audioMixer;
	[SerializeField] private DynamicSoundGroup       m_slowMotionEnter;
	[SerializeField] private DynamicSoundGroup       m_slowMotionExit;

	/// <summary>
	/// Lowest pitch reached; the Update pitch step clamps the current pitch between this and 1.
	/// </summary>
	[SerializeField, Range(0, 1)] private float          m_slowMotionPitch;

	[Tooltip("Measured in frames")]
	[SerializeField] private float          m_slowMotionFadeTime;

	[Tooltip("Target volume in decibels")]
	[SerializeField] private float          m_slowMotionMusicVolume;
	[Tooltip("Measured in decibels")]
	[SerializeField] private float          m_normalMusicVolume;

	[SerializeField] private string m_onBackSFXName;

	/// <summary>
	/// Popups opened during the mission push their handler here, so the back key closes the most
	/// recent one first.
	/// </summary>
	private Stack<IDismissablePopupHandler> m_stackedPopupHandlers;

	private float m_currentPitch;
	private float m_targetPitch;
	/// <summary>
	/// Pitch change applied per frame, set in Start from m_slowMotionPitch and
	/// m_slowMotionFadeTime.
	/// </summary>
	private float   m_deltaPitch;

	private float m_currentVolume;


	private List<int>       m_suspects;
	private CarUserControl  m_cUserControl;

	/// <summary>
	/// Steering circle centre in the same pixel space as the car control's PixelX/PixelY, cached by
	/// RegisterCurrentObjective.
	/// </summary>
	private Vector2         m_centerSteeringWheelPos;

	private MenuTransitionerContainer m_mtcPopupMissionDescription;
	[HideInInspector] public bool m_isShowingObjectivePopup;

	[SerializeField] private Text m_missionName;

	/// <summary>
	/// Feedback radius range; TargetSpeedFactor 0 maps to m_minRadius and 1 maps to m_maxRadius.
	/// </summary>
	private float           m_maxRadius = 500;
	private float           m_minRadius = 285;

	private RectTransform m_rectTransform;
	private Transform     m_transform;

	[SerializeField] private GameObject m_respectLostPrefab;
	[SerializeField] private GameObject m_respectEarnedPrefab;
	[SerializeField] private GameObject m_intimidateTimer;

	[SerializeField] public GameObject m_triggerSpikePrefab;

	public Transform m_respectPoolContainer;

	/// <summary>
	/// Seconds before a respect popup is handed back to the pool.
	/// </summary>
	private float m_respectTimeLeft = 0.8f;

	[SerializeField] private SurpriseEndingContainer m_surpiseEndingSignalContainer;

	[SerializeField] private DynamicSoundGroup m_pitSFX;
	[SerializeField] private DynamicSoundGroup m_superPitSFX;

	public Transform m_healthBarsContainer;

	[SerializeField] private Animation m_healthFeedBackAnim;

    [SerializeField] private ParticleSystem m_objectiveVFX;

	/// <summary>
	/// Starts at int.MaxValue so the first whole-second value always differs and pushes an initial
	/// timer update.
	/// </summary>
	private int m_lastTime = int.MaxValue;

	[HideInInspector] public bool isSuperPit = false;

	private MissionObjective m_currentObjective;

	private Text m_intimidateTimerText;

    [Export("FailRetryPrice")]
    public static float s_failRetryPrice = 1.0f;

    [Export("FailRetryMultiplier")]
    public static float s_failRetryMultiplier = 2.0f;

	/// <summary>
	/// Passed to BackToMenuEvent on quit; RetryAfterCompletedMission sets it back to 0.
	/// </summary>
	public static float s_failRetryCounter;

	/// <summary>
	/// Static and reused by PointIsOverUI, so every raycast shares one list instead of allocating a
	/// new one.
	/// </summary>
	private static List<RaycastResult> m_tempRaycastResults = new List<RaycastResult>();

	private void Start()
	{
		MonoSingleton<AudioManager>.Instance.RefreshMute();
		m_healthBarBlue.gameObject.SetActive(true);
        m_suspects = new List<int>();
        // With 5 arrows this gives 43 radius units per arrow, the divisor RefreshFeedbackArrows
        // uses.
        m_arrowshift = (m_maxRadius - m_minRadius) / m_feedbackArrows.Length;

		// Step that fades pitch from 1 to the slow-motion pitch in m_slowMotionFadeTime frames;
		// for example, pitch 0.5 over 10 frames gives 0.05 per frame.
		m_deltaPitch = (1f - m_slowMotionPitch) / m_slowMotionFadeTime;

		// Current and target pitch start equal, so Update changes no pitch until the target moves.
		m_currentPitch = m_targetPitch = 1f;

		// These handlers are removed again in UnregisterCallbacks when the object is destroyed.
		MissionHandler.OnMissionCompleted += ShowMissionCompleteTally;
		MissionHandler.OnMissionFailed += ShowMissionFailedTally;

		MonoSingleton<PauseManager>.Instance.SetCameraMovementStatus(false);
		m_rectTransform = GetComponent<RectTransform>();
		m_transform = transform;

        // The time cheat button is destroyed on every start, so it never appears in the HUD.
        Destroy(m_timeCheatButton.gameObject);

		m_missionName.gameObject.SetActive(false);
        m_respectPointsAnim = m_respectPoints.GetComponent<Animation>();
        m_respectPoints.text = "0";

		// The stack exists only after Start, so StackPopupHandler and OnBack depend on Start
		// having run.
		m_stackedPopupHandlers = new Stack<IDismissablePopupHandler>();
	}

	/// <summary>
	/// Register a suspect in order to show an arrow
	/// for it in the HUD.
	/// </summary>
	public void RegisterSuspect(int suspect)
	{
		// A suspect id that is already registered is ignored, so the list holds no duplicates.
		if (!m_suspects.Contains(suspect))
		{
			m_suspects.Add(suspect);
		}
	}

	public CarUserControl GetUserControl()
	{
		return m_cUserControl;
	}

	public Vector3 ProjectPointToScreen(Vector3 worldPos)
	{
		// Converts to pixels, moves the origin to the screen centre, then rescales to canvas
		// units. On a 1920x1080 screen with a 1280x720 canvas at scale 1, pixel (1440, 540)
		// becomes (480, 30) and then (320, 20).
		Vector3 viewPos = Camera.main.WorldToScreenPoint(worldPos);
		viewPos.x = viewPos.x - Screen.width/2f;
		viewPos.y = viewPos.y - Screen.height/2f;
        // The 30-pixel upward offset is added in screen pixels, before the scaling to canvas
        // units.
        viewPos.y += 30;
		viewPos.x = (viewPos.x / Screen.width) * m_rectTransform.sizeDelta.x * m_transform.localScale.x;
		viewPos.y = (viewPos.y / Screen.height) * m_rectTransform.sizeDelta.y * m_transform.localScale.y;
		viewPos.z = 0;
		return viewPos;
	}

	public void ShowRespectLoss(BonusConfig respectLost, Vector3 position)
	{
		// The pooled popup is reparented under the respect container and placed at the projected
		// world point.
		var instanceFromPool = PoolManager.Instance.GetInstance(m_respectLostPrefab);
		instanceFromPool.transform.SetParent(m_respectPoolContainer);
		instanceFromPool.transform.position = MonoSingleton<HUDManager>.Instance.ProjectPointToScreen(position);

		// Relies on the prefab having children named "Text" and "Label" that hold Text components.
		Text respectText = instanceFromPool.transform.Find("Text").GetComponentInChildren<Text>();
		respectText.text = "- " + respectLost.BonusPoints.ToString();

		Text labelText = instanceFromPool.transform.Find("Label").GetComponentInChildren<Text>();
		// An empty BonusKey falls back to the generic lost-respect localization key.
		string key = string.IsNullOrEmpty(respectLost.BonusKey) ? "LoseRespectKey" : respectLost.BonusKey;
		labelText.text = ScriptLocalization.Get(key);

		// Returns the instance to the pool after m_respectTimeLeft seconds.
		instanceFromPool.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_respectTimeLeft, true);
		
		Animation anim = instanceFromPool.GetComponent<Animation>();
		// Plays the loss clip through GameManager's real-time helper.
		MonoSingleton<GameManager>.Instance.PlayAnimationWithRealTime(anim, anim[c_scoreMinusAnim]);

	}

	public void ShowRespectEarnedPopup(BonusConfig respectEarned, Vector3 position)
	{
		// Same flow as ShowRespectLoss, but with a "+ " prefix, the earned fallback key and the
		// earned clip.
		var instanceFromPool = PoolManager.Instance.GetInstance(m_respectEarnedPrefab);
		instanceFromPool.transform.SetParent(m_respectPoolContainer);
		instanceFromPool.transform.position = MonoSingleton<HUDManager>.Instance.ProjectPointToScreen(position);

		Text respectText = instanceFromPool.transform.Find("Text").GetComponentInChildren<Text>();
		respectText.text = "+ " + respectEarned.BonusPoints.ToString();

		Text labelText = instanceFromPool.transform.Find("Label").GetComponentInChildren<Text>();
		string key = string.IsNullOrEmpty(respectEarned.BonusKey) ? "EarnRespectKey" : respectEarned.BonusKey;
		labelText.text = ScriptLocalization.Get(key);

		instanceFromPool.GetComponent<PoolInstanceListener>().ReleaseAfterTime(m_respectTimeLeft, true);

		Animation anim = instanceFromPool.GetComponent<Animation>();
		MonoSingleton<GameManager>.Instance.PlayAnimationWithRealTime(anim, anim[c_scoreAddAnim]);
	}

	public void ShowMissingTimeIntimidate(float missingTime, Transform carPosition, GameObject carTimer)
	{
		// Formats the time to two decimals; for example, 3.456 shows as "3.46".
		carTimer.GetComponentInChildren<Text>().text = string.Format("{0:0.00}", missingTime);
		carTimer.transform.position = ProjectPointToScreen(carPosition.position);
	}

	public GameObject InstanciateNewIntimidateTimer()
	{
		var instanceFromPool = PoolManager.Instance.GetInstance(m_intimidateTimer);
		instanceFromPool.transform.SetParent(transform);
		// As the first child, the timer is drawn before the other HUD children and so appears
		// behind them.
		instanceFromPool.transform.SetSiblingIndex(0);
		instanceFromPool.transform.localPosition = Vector3.zero;
		return instanceFromPool;
	}

	private void ShowMissionCompleteTally()
	{
		m_missionCompleteTally.Show();
	}

	private void ShowMissionFailedTally()
	{
		// The page is activated before OnEnter runs, and HideMissionFailedTally reverses the
		// order.
		m_missionFailedTally.gameObject.SetActive(true);
		m_missionFailedTally.OnEnter();
	}

	public void HideMissionFailedTally()
	{
		// OnExit runs while the page is still active, then the page is hidden.
		m_missionFailedTally.OnExit();
		m_missionFailedTally.gameObject.SetActive(false);
	}

	public void ShowSurpriseEndingHUD(IdSurpiseEnding typeSurpiseEnding)
	{
		m_surpiseEndingSignalContainer.showSignalSurpriseEnding(typeSurpiseEnding);
	}

	protected override void DoOnDestroy()
	{
		UnregisterCallbacks();
	}

	private void UnregisterCallbacks()
	{
		MissionHandler.OnMissionFailed -= ShowMissionFailedTally;
		MissionHandler.OnMissionCompleted -= ShowMissionCompleteTally;
	}

	private List<string> m_buses;

	public void SetSoundPitch(float pitch)
	{
		// Bus names are fetched from MasterAudio once and reused on later calls.
		if (m_buses == null)
		{
			m_buses = MasterAudio.Instance.BusNames;
		}
		foreach (var busName in m_buses)
		{
			// Placeholder bus entries are skipped; every other MasterAudio bus gets the new pitch.
			if (busName == "[Type In]" || busName == "[None]")
			{
				continue;
			}
			
			else
			{
				MasterAudio.ChangeBusPitch(busName, pitch);
			}
		}

		// The same pitch is written to these exposed mixer parameters, so mixer-routed groups
		// follow the MasterAudio buses.
		m_audioMixer.SetFloat("MusicPitch", pitch);
		m_audioMixer.SetFloat("BGSPitch", pitch);
		m_audioMixer.SetFloat("RadioComPitch", pitch);
		m_audioMixer.SetFloat("CrimeHiPitch", pitch);
		m_audioMixer.SetFloat("CrimeLowPitch", pitch);
	}
	
	public void SetMusicVolume(float volume)
	{
		m_audioMixer.SetFloat("MusicVolume", volume);
	}

	//Saves the progress and returns the player to the main menu.
	private void GoToMainMenu()
	{
		// Vehicle health is pushed into mission data before saving, so the save taken before
		// loading the menu includes it.
		MonoSingleton<MissionHandler>.Instance.UpdateVehicleInstanceHealth();
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
		MonoSingleton<GameManager>.Instance.StartMainMenu();
		m_pauseMenu.SetActive(false);
	}

	private void GrantAndShowRankUpGacha()
	{
		// We show the gacha animation only when the player rank's up, so the condition is checked first
		if (!MonoSingleton<PlayerStatsManager>.Instance.HasRankedUp)
		{
			return;
		}
		
		// The rank-up offer is chosen by the player's current rank.
		string gachaID = MonoSingleton<PlayerStatsManager>.Instance.GetGachaOfferIdForRankReached(
			MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank());

		// We send the swrve event since the player won the gacha
		MonoSingleton<SwrveEventsManager>.Instance.RankUpGatchaEvent(
			gachaID, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());

		// Once the gacha animation is finished we go back to the main menu
		MonoSingleton<GatchaAnimationManager>.Instance.RegisterOnAnimationFinished(GachaAnimFinishedCallback);
		// If this runs, GachaAnimFinishedCallback was registered above, so the end of this
		// animation leads to the main menu.
		MonoSingleton<GatchaAnimationManager>.Instance.GrantGatchaOfferContent(MonoSingleton<CardDatabase>.Instance.GetGatchaOfferByID(gachaID), GatchaAnimationManager.GatchaType.eDailyRankUpBox, SwrveEventsManager.EPurchasePlace.eFromMissionComplete);
	}

	private IEnumerator ShowMissionGatcha()
	{
		// Cleared on every run, so the wait loop below blocks until the registered callback sets
		// it.
		m_finishIntro = false;

		// After a rank-up, finishing the regular box only releases this coroutine so the rank-up
		// gacha can follow; otherwise finishing it goes straight to the main menu.
		if (MonoSingleton<PlayerStatsManager>.Instance.HasRankedUp)
		{
			MonoSingleton<GatchaAnimationManager>.Instance.RegisterOnAnimationFinished(delegate(MenuTransitionerContainer.MenuTransitioner transitioner)
				{
					m_finishIntro = true;
				});
		}
		else
		{
			MonoSingleton<GatchaAnimationManager>.Instance.RegisterOnAnimationFinished(GachaAnimFinishedCallback);
		}
		
		// Check for the user's gatcha to show the animation
		var config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		// A mission-specific prize id takes precedence; otherwise the tally page's reward gacha is
		// used.
		string gachaID = config.m_missionCompletePrizeId;
		if (string.IsNullOrEmpty(gachaID))
		{
			gachaID = m_missionCompleteTally.MissionRewardGachaID;
		}

		var offer = MonoSingleton<CardDatabase>.Instance.GetGatchaOfferByID(gachaID);
		MonoSingleton<GatchaAnimationManager>.Instance.GrantGatchaOfferContent(offer, GatchaAnimationManager.GatchaType.eRegularBox, SwrveEventsManager.EPurchasePlace.eFromMissionComplete);
		MonoSingleton<SwrveEventsManager>.Instance.MissionCompleteGatchaEvent(
			offer, config);

		//District Streak
		var playerStatsManager = MonoSingleton<PlayerStatsManager>.Instance;
		var district = playerStatsManager.GetDistrictStats(MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict());
		// Missions that show special criminal info reset the district streak instead of extending
		// it.
		if (config.ShowSpecialCriminalInfo() == true)
		{
			district.ResetMissionStreak();
		}
		else
		{
			district.IncreaseMissionStreak();
		}

		// Wait until the gatcha animation is finished
		while (!m_finishIntro)
		{
			yield return null;
		}
	}

	public void GoToMainMenuFromWin()
	{
		StartCoroutine(ExitGatchas());
	}

	private bool m_finishIntro;

	/// <summary>
	/// The mission gacha must finish before GrantAndShowRankUpGacha runs; the latter returns at
	/// once when there was no rank-up.
	/// </summary>
	private IEnumerator ExitGatchas()
	{
		MonoSingleton<GatchaAnimationManager>.Instance.ShowBackground();
		yield return StartCoroutine(ShowMissionGatcha());
		
		GrantAndShowRankUpGacha();
	}

	private void GachaAnimFinishedCallback(
		MenuTransitionerContainer.MenuTransitioner mt)
	{
		// Detaches itself from the transitioner's exit event before leaving, so a later exit does
		// not trigger the main-menu path again.
		mt.OnExitEvent -= GachaAnimFinishedCallback;
		// Return to the main menu since the player has seen their prize
		GoToMainMenu();
	}

	public void GoToMainMenuFromLose()
	{
		//District Streak
		var playerStatsManager = MonoSingleton<PlayerStatsManager>.Instance;
		var district = playerStatsManager.GetDistrictStats(MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict());
		var config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		// Losing decreases the streak, except on special-criminal missions, which reset it.
		if (config.ShowSpecialCriminalInfo() == true)
		{
			district.ResetMissionStreak();
		}
		else
		{
			district.DecreaseMissionStreak();
		}

		//Crimerate bonus from the mission
		MonoSingleton<PlayerStatsManager>.Instance.AddCrimerate(
			MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict(), 
			MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig().GetCrimeRateBonus());

		// Leaves for the main menu first; the failed-mission event is sent afterwards.
		GoToMainMenu();

		//Send the swrve event since the user lost the mission
		MonoSingleton<SwrveEventsManager>.Instance.LeaveAfterFailedMissionEvent();
	}

	//Pause the game after pressing the pause button.
	public void PauseGame()
	{
		// Sets the pause state, shows the pause menu and pauses sound effects.
		MonoSingleton<PauseManager>.Instance.SetPauseStatus(true);
		m_pauseMenu.SetActive(true);
		MonoSingleton<AudioManager>.Instance.PauseSFX();
	}

	//Resume the game after pressing the resume button from the pause menu.
	public void ResumeGame()
	{
		// Calls Resume before clearing the pause status, reversing PauseGame.
		MonoSingleton<PauseManager>.Instance.Resume();
		MonoSingleton<PauseManager>.Instance.SetPauseStatus(false);
		m_pauseMenu.SetActive(false);
		MonoSingleton<AudioManager>.Instance.UnpauseSFX();
	}

	//Open a confirmation to quit the mission, if the player confirms the quit operation all the progress
	//for the mission will be lost.
	public void OpenConfirmation()
	{
		m_quitConfirmationMenu.SetActive(true);
		// Registering the handler lets the back key dismiss this confirmation.
		StackPopupHandler(m_quitConfirmationMenu.GetComponent<IDismissablePopupHandler>());
	}

	//Callback for yes button in the quit confirmation, this will result in a loss of the mission by the player.
	public void QuitConfirmation()
	{
		DistrictStats district = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictStats(MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict());
        MonoSingleton<AudioManager>.Instance.UnpauseSFX();
		MonoSingleton<PlayerStatsManager>.Instance.AddCrimerate(
			MonoSingleton<GameManager>.Instance.GetCurrentDriveMissionDistrict(), 
			MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig().GetCrimeRateBonus());
        // The finish status is set before GoToMainMenu, so the save records the mission as quit
        // from pause.
        MonoSingleton<MissionHandler>.Instance.FinishStatus = EFinishStatus.ePauseQuit;
		var config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		if (config.ShowSpecialCriminalInfo() == true)
		{
			district.ResetMissionStreak();
		}
		else
		{
			district.DecreaseMissionStreak();
		}

	    // Expects a selected patrol whose definition is a PatrolCardDef for the analytics event.
	    Patrol patrol = MonoSingleton<GameManager>.Instance.GetSelectedPatrol();
        MonoSingleton<SwrveEventsManager>.Instance.BackToMenuEvent(config, patrol.GetDefinition() as PatrolCardDef, s_failRetryCounter);
        GoToMainMenu();
	}

	private GameObject m_pauseButtonGameObject;

	private GameObject GetPauseButtonGameObject()
	{
        if(m_pauseButtonGameObject == null)
        {
		    // The pause button is looked up by its child name under the soft-pause object and then
		    // cached.
		    m_pauseButtonGameObject = m_softPause.transform.FindChild("ButtonPAUSE").gameObject;
        }

		return m_pauseButtonGameObject;
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		// Unity passes true when the app loses focus; the game auto-pauses only while the pause
		// button is visible.
		if (pauseStatus && GetPauseButtonGameObject().activeSelf)
		{
			PauseGame();
		}
	}

	public void HidePauseButtonGameObject()
	{
		GetPauseButtonGameObject().SetActive(false);
	}

	public void HideButtonsAtWin()
	{
		HidePauseButtonGameObject();
		m_softPause.DeactivatePowerUpButtons();
	}

	/// <summary>
	/// While true, ShowPauseButtonGameObject leaves the button hidden.
	/// </summary>
	public bool MustKeepPauseButtonHidden { get; set; }

	public void ShowPauseButtonGameObject()
	{
		if (!MustKeepPauseButtonHidden)
		{
			GetPauseButtonGameObject().SetActive(true);
		}
	}

	public void RetryAfterCompletedMission()
	{
		// A retry after a completed mission clears the fail-retry counter first.
		s_failRetryCounter = 0f;
		RetryMission();
	}

	public void RetryMission()
	{
		MonoSingleton<GameManager>.Instance.RestartDriveMission();
	}

	//Receive a reference to the current objective, useful during cut scenes between objectives for setting the UI.
	public void RegisterCurrentObjective(MissionObjective target)
	{
		m_currentObjective = target;

		// Assumes MissionHandler.s_playerTransform is set and carries a CarUserControl.
		m_cUserControl  = MissionHandler.s_playerTransform.GetComponent<CarUserControl>();
		m_centerSteeringWheelPos = new Vector2(m_cUserControl.CircleCenterX, m_cUserControl.CircleCenterY);
		m_timer.ResetTimer();
		int[] powerUps = MonoSingleton<GameManager>.Instance.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition().m_supportedPowerUps;

		// The gold watch button is enabled only for vehicles that support that power-up and only
		// on timed objectives (mission time > 0).
		if (powerUps.Length > 0 && System.Array.IndexOf(powerUps, (int)EEnhancerItemId.PuPreCallGoldWatch) > -1)
			m_softPause.UpdateGoldWatchButton(target.GetMissionTime() > 0f);
	}

	public void SetGoldWatchPowerupButtonOff()
	{
		m_softPause.UpdateGoldWatchButton(false);
	}

	public MissionObjective GetCurrentObjective()
	{
		return m_currentObjective;
	}

	public void TryUnpauseGame()
	{
		// Does nothing unless the game is paused.
		if (!MonoSingleton<PauseManager>.Instance.IsPaused)
		{
			return;
		}

		ResumeGame();
		// Sets pitch back to 1 immediately.
		SetSoundPitch(1f);
	}

	public void StackPopupHandler(IDismissablePopupHandler dph)
	{
		m_stackedPopupHandlers.Push(dph);
	}

	public IDismissablePopupHandler UnstackPopupHandler()
	{
		// Stack.Pop throws on an empty stack; OnBack checks the count before calling this.
		return m_stackedPopupHandlers.Pop();
	}

	/// <summary>
	/// Order of priority: close the newest stacked popup, otherwise unpause if paused, otherwise
	/// pause.
	/// </summary>
	private void OnBack()
	{
		if (m_stackedPopupHandlers.Count > 0)
		{
			var h = UnstackPopupHandler();
			MasterAudio.PlaySoundAndForget(m_onBackSFXName);
			h.OnBack();
			return;
		}

		if (MonoSingleton<PauseManager>.Instance.IsPaused)
		{
			TryUnpauseGame();
			MasterAudio.PlaySoundAndForget(m_onBackSFXName);
			return;
		}
		
		MasterAudio.PlaySoundAndForget("UI_Switch");
		PauseGame();
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}

		// pitch hack
		if (m_currentPitch < m_targetPitch)
		{
			// Steps by m_deltaPitch and clamps to [m_slowMotionPitch, 1]; for example, 0.5 rising
			// by 0.05 gives 0.55 on this frame.
			m_currentPitch = Mathf.Clamp(m_currentPitch + m_deltaPitch, m_slowMotionPitch, 1f);
			SetSoundPitch(m_currentPitch);	
		}
		if (m_currentPitch > m_targetPitch)
		{
			m_currentPitch = Mathf.Clamp(m_currentPitch - m_deltaPitch, m_slowMotionPitch, 1f);
			SetSoundPitch(m_currentPitch);
		}

		// ReferenceEquals stops only on true null references; it does not use Unity's overloaded
		// null check for destroyed objects.
		if (ReferenceEquals(m_currentObjective, null) || ReferenceEquals(MissionHandler.s_playerTransform, null))
		{
			return;
		}

		CarDirection();

		MisionTimeLeft();
	}

	public void UpdateSpeedometer(int currentSpeed, float fill)
	{
		// Shows 1.5 times the speed, truncated; for example, 33 becomes 49 (from 49.5).
		m_speedometer.text = ((int)(1.5f * currentSpeed)).ToString();
		m_speedometerImage.fillAmount = fill;
	}

	public GameObject InstanciateArrow(VehicleType type)
	{
		if (type == VehicleType.EscortMe)
		{
			// Escort targets get an activated green arrow; other vehicle types get the suspect
			// arrow, which keeps its template's active state.
			var go = GameObject.Instantiate(m_imgGreenArrow.gameObject);
			go.SetActive(true);
			go.transform.SetParent(m_ArrowAnchor);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			return go;
		}
		else
		{
			var go = GameObject.Instantiate(m_imgSuspectArrow.gameObject);
			go.transform.SetParent(m_ArrowAnchor);
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			return go;
		}
	}

	public void DeleteArrow(GameObject arrow)
	{
		GameObject.Destroy(arrow);
	}

	public void ArrowCalcHudIndicator(Vector3 position, GameObject arrow)
	{
		if(arrow == null)
		{
			return;
		}

		arrow.transform.localScale = Vector3.one;

		// The direction is rotated into camera space, so the arrow angle follows the camera's
		// view.
		Vector3 pointPosition = Camera.main.worldToCameraMatrix * (position - MissionHandler.s_playerTransform.position);
		float angle = Mathf.Atan2(pointPosition.y, pointPosition.x);
		arrow.transform.rotation = Quaternion.Euler(0, 0, angle * m_radToDegree);

		Vector3 realPosition = position - MissionHandler.s_playerTransform.position;

		// Arrow size falls from 2 to 1 with squared distance; at 50 units, 2500 / 10000 = 0.25
		// gives a scale of 1.75, and at 100 units or more the scale is 1.
		float dif = realPosition.sqrMagnitude/sqrMaxDif;
		dif = Mathf.Clamp(dif, 0.0f, 1.0f);
		float newScale = Mathf.Lerp(2.0f,1.0f,dif);

		Transform childTransform = arrow.transform.GetChild(0);
		childTransform.localScale = Vector3.one*newScale;
	}

	private void CarDirection()
	{
		var mousePos = new Vector2(m_cUserControl.PixelX, m_cUserControl.PixelY);

		// A zero pixel position means no steering input, so the wheel is hidden.
		if (mousePos == Vector2.zero)
		{
			m_steeringWheel.SetActive(false);
		}
		else
		{
			m_steeringWheel.SetActive(true);
			var align = mousePos - m_centerSteeringWheelPos;

			//Steering wheel rotation based on the user input
			float angle = Mathf.Atan2(align.y, align.x);
			m_steeringWheel.transform.rotation = Quaternion.Euler(0, 0, angle * m_radToDegree);

			//Speed Indicator
			float alpha = (m_maxRadius*align.magnitude)/m_cUserControl.MaxMagnitude();

			// Mathf.Lerp clamps its factor, so the radius stays within 285..500; a factor of 0.5
			// gives 392.5.
			float feedbackRadius = Mathf.Lerp(m_minRadius, m_maxRadius, m_cUserControl.TargetSpeedFactor);
			RefreshFeedbackArrows(feedbackRadius);

			m_userFeedback.anchoredPosition = new Vector2(alpha, 0);
		}
	}

	private void RefreshFeedbackArrows(float radius)
	{
		// With a shift of 43, radius 392.5 gives (107.5 / 43) = 2.5, truncated to 2 active arrows.
		int arrowCount = (int)( (radius - m_minRadius) / m_arrowshift);

		//Activate needed arrows
		for (int i = m_activeArrows; i < arrowCount; ++i)
		{
			m_feedbackArrows[i].SetActive(true);
		}

		//Deactivate unneeded arrows
		for (int i = arrowCount; i < m_activeArrows; ++i)
		{
			m_feedbackArrows[i].SetActive(false);
		}

		m_activeArrows = arrowCount;
	}

	private void MisionTimeLeft()
	{
		// Objectives with no positive mission time show no countdown.
		float maxTime = m_currentObjective.GetMissionTime();
		if (maxTime > 0.0f)
		{
			float currentTime = m_currentObjective.TimeLeft;
			int intCurrentTime = (int)currentTime;
			// The timer is refreshed only when the whole-second value changes.
			if (intCurrentTime != m_lastTime)
			{
				m_lastTime = intCurrentTime;
				// The warning flag is on below 20% of the objective time; for example, under 12 s
				// of a 60 s objective.
				m_timer.UpdateTimer(m_lastTime, currentTime < maxTime * 0.2f);
			}
		}
	}

	public void PlayAddTimeVFX(bool increaseTime)
	{
		// Only a time increase triggers the timer effect; other calls do nothing.
		if(increaseTime)
			m_timer.PlayIncreaseTimeVFX();
	}

	//Update UI, this can be optimized to update after a set of frames or a time interval if needed
	public void DescriptionNotification(int numberOfObjectives, int objectivesCompleted, bool forceEmpty = false)
	{
		// forceEmpty clears the text and skips the count.
		if (forceEmpty)
		{
			Text text = m_descriptionNotification.GetComponent<Text>();
			text.text = string.Empty;
			return;
		}

		string number = numberOfObjectives.ToString();
		string completed = objectivesCompleted.ToString();
		// A count of -1 displays as "?"; for example, (5, -1) shows "?/5".
		if (numberOfObjectives == -1)
		{
			number = "?";
		}
		if (objectivesCompleted == -1)
		{
			completed = "?";
		}
		Text descriptionText = m_descriptionNotification.GetComponent<Text>();
		descriptionText.text = completed + "/" + number;
	}

	public void UpdateHealthBar(float partsPerUnit)
	{
		// The previous fill is read before both bars are overwritten, for the damage check below.
		float lastRatio = m_healthBarBlue.fillAmount;

		m_healthBarBlue.fillAmount = partsPerUnit;
		m_healthBarRed.fillAmount = partsPerUnit;

		// At or below 25% the blue bar is hidden, leaving only the red bar visible.
		if (partsPerUnit <= 0.25f)
		{
			m_healthBarBlue.gameObject.SetActive(false);
		}
		else
		{
			m_healthBarBlue.gameObject.SetActive(true);
		}

		// The damage animation plays only when health dropped.
		if (lastRatio > partsPerUnit)
		{
			m_damageAnim.Play();
		}

	}

    public void UpdateRespectEarnedLabel(float points)
    {
        // Shows the negated value; points of -20 display as "20" and select ScoreAddAnim.
        m_respectPoints.text = (-points).ToString();

        string anim = points < 0 ? "ScoreAddAnim" : "ScoreMinusAnim";

        // Stops any running clip so the new one restarts from the beginning.
        if (m_respectPointsAnim.isPlaying == true)
        {
            m_respectPointsAnim.Stop();
        }

        MonoSingleton<GameManager>.Instance.PlayAnimationWithRealTime(m_respectPointsAnim, m_respectPointsAnim[anim]);
		
    }

	public bool PointIsOverUI(float x, float y)
	{
		// Relies on EventSystem.current being present; any raycaster hit at that point counts as
		// over UI.
		PointerEventData eventData = new PointerEventData(EventSystem.current);
		eventData.position = new Vector2(x, y);
		
		m_tempRaycastResults.Clear();
		EventSystem.current.RaycastAll(eventData, m_tempRaycastResults);
		return m_tempRaycastResults.Count > 0;
	}

	public void StartPitManeuver()
	{
		// The PIT item is consumed and the sound played only when the car control allows the
		// maneuver.
		if (m_cUserControl.CanDoPitManeuver())
		{
			MonoSingleton<EnhancerItemStock>.Instance.ConsumeOne(EEnhancerItemId.PuInCallPITManeuver);
			MasterAudio.PlaySound(m_pitSFX.name);
			m_cUserControl.StartPitManeuver();
		}
	}

	public void PlayHealthFeedback()
	{
		m_healthFeedBackAnim.Play();
	}

	public void PlayObjectiveCollectedVFX()
	{
		m_objectiveVFX.Play();
	}
}
