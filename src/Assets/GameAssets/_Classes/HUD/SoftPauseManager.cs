/*
 * Drives the in-mission power-up buttons for gold watch, spikes, honor armor and PIT maneuver on
 * the player's selected vehicle. Start wires the buttons and does a first refresh for each
 * power-up the vehicle supports. Update then tracks, per supported power-up, whether its
 * availability changed or its progress display is showing, and refreshes the dirty buttons at most
 * every third frame. Spikes and PIT show a progress display whose alpha grows as the target gets
 * closer, and the button becomes interactable only at full alpha. Activating armor runs a
 * ten-second invincibility coroutine on the HUD manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using CardSystem;

public class SoftPauseManager : MonoBehaviour {

    [SerializeField] Button m_goldWatchButton = null;
    [SerializeField] Button m_spikesButton = null;
    [SerializeField] CanvasGroup m_spikesCanvasGroup = null;
    [SerializeField] Button m_armorButton = null;
    [SerializeField] Button m_superPitButton = null;
    [SerializeField] CanvasGroup m_superPitManeuverCanvasGroup = null;

    /// <summary>
    /// Last availability seen for each power-up, compared by ShouldUpdate. Starting true means a
    /// first unavailable reading counts as a change.
    /// </summary>
    bool m_showSuperPit = true;
	bool m_showSpike = true;
	bool m_showShield = true;

    CarController m_carController; 
    CarUserControl m_carUserControl;
    
    Text m_goldWatchButtonText;
    Text m_spikesPartialProgressButtonText;
    Text m_spikesButtonText;
    Text m_armorButtonText;
    Text m_superPitPartialProgressButtonText;
    Text m_superPitButtonText;

    /// <summary>
    /// Cycles 0, 1, 2 while any button is dirty; refreshes happen only at 0.
    /// </summary>
    int m_buttonsRefreshRateIdx;
	/// <summary>
	/// Dirty flags accumulate with |= between refreshes, so a change seen on a skipped frame is not
	/// lost.
	/// </summary>
	bool m_isPitButtonDirty;
	bool m_isSpikesButtonDirty;
	bool m_isHonorArmorButtonDirty;

    // Use this for initialization
    void Start () 
    {
        VehicleDef vehicleDef = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition();

        // Forces the armor to start inactive if it is still registered as active.
        if (EnhancerItemStateManager.Instance.IsRegistered(EEnhancerItemId.PuPreHonorArmour))
        {
            EnhancerItemStateManager.Instance.SetActive(EEnhancerItemId.PuPreHonorArmour, false);
        }

        InitButtons();

        // Buttons are wired even when the vehicle supports no power-ups; only the first refresh is
        // skipped.
        if (vehicleDef.m_supportedPowerUps.Length == 0)
        {
            return;
        }

        for (int i = 0; i < vehicleDef.m_supportedPowerUps.Length; i++)
        {
            if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.Shield)
            {
                UpdateHonorArmorButton();
            }
            else if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.Spikes)
            {
                UpdateSpikesButton();
            }
            else if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.PIT)
            {
                UpdatePitManeuverButton();
            }
        }
    }

    void InitButtons()
    {
        // Requires an object tagged Player that carries both car components.
        GameObject playerCar = GameObject.FindWithTag("Player");
        m_carController = playerCar.GetComponent<CarController>();
        m_carUserControl = playerCar.GetComponent<CarUserControl>();

        m_goldWatchButton.onClick.AddListener(() => ActivateGoldWatch());
        m_spikesButton.onClick.AddListener(() => ActivateSpike());
        m_armorButton.onClick.AddListener(() => ActivateArmor());
        m_superPitButton.onClick.AddListener(() => ActivateSuperPit());

        // includeInactive is true so labels on hidden buttons are still found.
        m_goldWatchButtonText = m_goldWatchButton.GetComponentInChildren<Text>(true);
        m_spikesButtonText = m_spikesButton.GetComponentInChildren<Text>(true);
        m_spikesPartialProgressButtonText = m_spikesCanvasGroup.GetComponentInChildren<Text>(true);
        m_armorButtonText = m_armorButton.GetComponentInChildren<Text>(true);
        m_superPitPartialProgressButtonText = m_superPitManeuverCanvasGroup.GetComponentInChildren<Text>(true);
        m_superPitButtonText = m_superPitButton.GetComponentInChildren<Text>(true);
    }

    void Update()
    {
        // Nothing refreshes while there is no current objective.
        if (object.ReferenceEquals(HUDManager.Instance.GetCurrentObjective(), null))
        {
            return;
        }

        VehicleDef vehicleDef = GameManager.Instance.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition();

        if (vehicleDef.m_supportedPowerUps.Length == 0)
        {
            return;
        }

        for (int i = 0; i < vehicleDef.m_supportedPowerUps.Length; i++)
        {
            if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.PIT)
            {
                // Stays dirty every frame while the progress display is active, so the display
                // keeps tracking distance. Otherwise only a change in availability marks it.
                m_isPitButtonDirty |= ShouldUpdate(ref m_showSuperPit, EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallPITManeuver) && TrafficManager.Instance.GetPitManeuverNearestVehicleSqrDistance() < GameManager.Instance.m_powerUpConfig.GetPUPitManeuverShowFillBarSqrRadius()) ||
                    m_superPitManeuverCanvasGroup.gameObject.activeSelf;
            }
            else if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.Spikes) 
            {
				m_isSpikesButtonDirty |= ShouldUpdate(ref m_showSpike, EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallSpikeSticks) && TrafficManager.Instance.GetSpikeEnemyId() >= 0 && TrafficManager.Instance.SpikesPlayerToSuspect())
                        || m_spikesCanvasGroup.gameObject.activeSelf;
            }
			else if (vehicleDef.m_supportedPowerUps[i] == EPowerUp.Shield)
            {
				// Armor has no progress display, so only a change in availability marks it dirty.
				m_isHonorArmorButtonDirty |= ShouldUpdate(ref m_showShield, EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuPreHonorArmour));
            }
        }

		// With nothing dirty the counter resets, so the next change refreshes on that same frame.
		if (!m_isPitButtonDirty && !m_isSpikesButtonDirty && !m_isHonorArmorButtonDirty)
		{
			m_buttonsRefreshRateIdx = 0;
			return;
		}

        if (m_buttonsRefreshRateIdx == 0)
        {
			UpdateButtons(m_isPitButtonDirty, m_isSpikesButtonDirty, m_isHonorArmorButtonDirty);
	        m_isPitButtonDirty = m_isSpikesButtonDirty = m_isHonorArmorButtonDirty = false;       
        }

        // Example: dirty on frames 1 to 5 gives refreshes on frames 1 and 4.
        m_buttonsRefreshRateIdx = (++m_buttonsRefreshRateIdx) % 3;
    }

    void UpdateButtons(bool isSuperPitManeuver, bool isSpikes, bool isHonorArmor)
    {
		if (isSpikes)
		{
        	UpdateSpikesButton();
		}

		if (isHonorArmor)
		{
       		UpdateButton(m_armorButton, m_armorButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuPreHonorArmour), EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuPreHonorArmour));
		}

		if (isSuperPitManeuver)
		{
        	UpdatePitManeuverButton();
		}
    }

    /// <summary>
    /// Maps the current distance between the outer and inner radius to an alpha from 0.33 to 1.
    /// When isShown is false, it hides the display and disables the button instead. Example: outer
    /// 100, inner 25 and current 50 give (100 − 50) / 75 ≈ 0.67 and alpha ≈ 0.78, so the button is
    /// not yet interactable. At or inside 25 the percentage clamps to 1.
    /// </summary>
    void UpdateButtonPartialProgress(CanvasGroup canvasGroup, Button button, float currentRadius, float outsideRadius, float insideRadius, bool isShown)
    {
        if (isShown)
        {
            canvasGroup.gameObject.SetActive(true);
            //get the percentage of the circle
            // outsideRadius - circle to present power up arrow
            // insideRadius - circle to start pit action
            //currentRadius - car distance to pit
            float percentage = Mathf.Clamp((outsideRadius - currentRadius) / (outsideRadius - insideRadius), 0.0f, 1.0f);

            //update alpha of spikes "clock"
            canvasGroup.alpha = percentage * (1.0f - 0.33f) + 0.33f;

            //update interactability status of the power up
            button.interactable = canvasGroup.alpha >= 1.0f;
        }
        else
        {
            canvasGroup.gameObject.SetActive(false);
            button.interactable = false;
        }
    }

    /// <summary>
    /// The label only changes when quantity is above zero, so at zero it keeps the last number
    /// shown.
    /// </summary>
    void UpdateButton(Button b, Text t, float quantity, bool show)
    {
        if (show)
        {
            b.gameObject.SetActive(true);

            if (quantity > 0)
            {
                t.text = quantity.ToString();
            }
        }
        else
        {
            b.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reports whether the value changed and stores the new one. For example, prev true and current
    /// false returns true and leaves prev false.
    /// </summary>
    bool ShouldUpdate(ref bool prevState, bool currentState)
    {
        var toReturn = prevState != currentState;

        prevState = currentState;

        return toReturn;
    }

    /// <summary>
    /// Shown only when the watch can be activated and isTimeRelevant is true.
    /// </summary>
    public void UpdateGoldWatchButton(bool isTimeRelevant)
    {
        UpdateButton(m_goldWatchButton, m_goldWatchButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuPreCallGoldWatch), EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuPreCallGoldWatch) && isTimeRelevant);
    }

    /// <summary>
    /// Hides all four buttons; their labels are still refreshed when stock is above zero.
    /// </summary>
    public void DeactivatePowerUpButtons()
    {
        UpdateButton(m_goldWatchButton, m_goldWatchButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuPreCallGoldWatch), false);
        UpdateButton(m_spikesButton, m_spikesButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuInCallSpikeSticks), false);
        UpdateButton(m_armorButton, m_armorButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuPreHonorArmour), false);
        UpdateButton(m_superPitButton, m_superPitButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuInCallPITManeuver), false);
    }

    void ActivateGoldWatch()
    {
        // Usable while the mission runs or after it was lost on time. In the second case, the
        // added 60 seconds are followed by restoring the mission.
        if (MissionHandler.Instance.IsMissionRunning() || MissionHandler.Instance.FinishStatus == EFinishStatus.eLoseByTime)
        {
            EnhancerItemStock.Instance.ConsumeOne(EEnhancerItemId.PuPreCallGoldWatch);
            HUDManager.Instance.GetCurrentObjective().AddTime(60.0f);

            if (!MissionHandler.Instance.IsMissionRunning())
            {
                MissionHandler.Instance.RestoreMission();
            }

            AchievementManager.Instance.AddProgress(EAchievementType.eUseGoldWatch30Times, 1.0f);
        }

        // Runs whether or not a watch was used, and hides the button once no mission time remains.
        UpdateGoldWatchButton(HUDManager.Instance.GetCurrentObjective().GetMissionTime() > 0);
    }

    public void ActivateSpike()
    {
        TrafficManager.Instance.LaunchSpike();

        AchievementManager.Instance.AddProgress(EAchievementType.eUseSpikes30Times, 1.0f);
		// Only the spikes button is refreshed.
		UpdateButtons(false, true, false);
    }

    void UpdateHonorArmorButton()
		{
       		UpdateButton(m_armorButton, m_armorButtonText, EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuPreHonorArmour), EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuPreHonorArmour));
		}

    void UpdateSpikesButton()
    {
        float spikesQuantity = EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuInCallSpikeSticks);
        // Requires the item to be activatable, a spike target id of zero or more, and
        // SpikesPlayerToSuspect to hold.
        bool isSpikeInteractable = EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallSpikeSticks) && TrafficManager.Instance.GetSpikeEnemyId() >= 0 && TrafficManager.Instance.SpikesPlayerToSuspect();

        //update spikes button
        UpdateButton(m_spikesButton, m_spikesButtonText, spikesQuantity, isSpikeInteractable);

        //update partial progress image for spikes
        m_spikesPartialProgressButtonText.text = spikesQuantity.ToString();
        // Runs after UpdateButton, so its alpha test decides the button's final interactable
        // state. The display shows whenever spikes can be activated, even without a target.
        UpdateButtonPartialProgress(m_spikesCanvasGroup, m_spikesButton, TrafficManager.Instance.GetVehicleSpikesSqrDistance(),
            GameManager.Instance.m_powerUpConfig.GetPUSpikeShowFillBarSqrRadius(), GameManager.Instance.m_powerUpConfig.GetPUSpikeSqrDistance(), EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallSpikeSticks));
    }

    void UpdatePitManeuverButton()
    {
        float pitManeuverQuantity = EnhancerItemStock.Instance.GetAmount(EEnhancerItemId.PuInCallPITManeuver);
        bool isSuperPitInteractable = EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallPITManeuver) && m_carUserControl.CanDoPitManeuver();

        //update super pit button
        UpdateButton(m_superPitButton, m_superPitButtonText, pitManeuverQuantity, isSuperPitInteractable);

        //update partial progress image for pit maneuver
        m_superPitPartialProgressButtonText.text = pitManeuverQuantity.ToString();
        // When the car can already pit, the inner radius is passed as the distance. This clamps
        // the percentage to 1 and makes the button interactable.
        float distanceCarPlayerPit = isSuperPitInteractable ? GameManager.Instance.m_powerUpConfig.GetPUPITManeuverSqrDistance() : TrafficManager.Instance.GetPitManeuverNearestVehicleSqrDistance();

        UpdateButtonPartialProgress(m_superPitManeuverCanvasGroup,
            m_superPitButton,
            distanceCarPlayerPit,
            GameManager.Instance.m_powerUpConfig.GetPUPitManeuverShowFillBarSqrRadius(),
            GameManager.Instance.m_powerUpConfig.GetPUPITManeuverSqrDistance(),
            EnhancerItemStateManager.Instance.CanBeActivated(EEnhancerItemId.PuInCallPITManeuver));
    }

    void ActivateArmor()
    {
        //decrement PU number
        EnhancerItemStock.Instance.ConsumeOne(EEnhancerItemId.PuPreHonorArmour);

        AchievementManager.Instance.AddProgress(EAchievementType.eUseHonorArmor30Times, 1.0f);

        // Runs on the HUD manager's object, so it keeps going if this component's object is
        // disabled. StartCoroutine runs up to the first yield at once, so the armor is already
        // registered active when the button refreshes below.
        HUDManager.Instance.StartCoroutine(MakeInvinsible());

        UpdateHonorArmorButton();
    }

    IEnumerator MakeInvinsible()
    {
        EnhancerItemStateManager.Instance.Register(EEnhancerItemId.PuPreHonorArmour, true);

        m_carController.m_healthController.SetInvincible(true, true);

        // WaitForSeconds uses scaled time, so a reduced time scale stretches the invincibility.
        yield return new WaitForSeconds(10.0f);

        // invulnerability stops
        EnhancerItemStateManager.Instance.SetActive(EEnhancerItemId.PuPreHonorArmour, false);

        m_carController.m_healthController.SetInvincible(false, true);
    }

    void ActivateSuperPit()
    {
        HUDManager.Instance.StartPitManeuver();
        AchievementManager.Instance.AddProgress(EAchievementType.eUsePIT30Times, 1.0f);
		// Only the PIT button is refreshed.
		UpdateButtons(true, false, false);
    }
}
