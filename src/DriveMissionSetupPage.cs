/*
 * Drives the screen shown before a drive mission. It shows the mission text, the recommended
 * vehicle types and the crime-rate bonus from the DriveMissionConfig held in the mission manager's
 * context, lets the player pick a patrol and toggle three power-ups, then launches the mission.
 * OnEnter picks a starting patrol and stacks the page, and Refresh redraws everything from the
 * config and the current item stock. The three selection flags are shared state: the button
 * drawing reads them, and so does OnConfirmButtonPressed. Confirm registers the chosen power-ups
 * and starts a delayed coroutine on the mission manager, which records the patrol and calls
 * StartDriveMission.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class DriveMissionSetupPage : AbstractMenuPage
{
    [SerializeField]
    private Text m_titleLabel;
    [SerializeField]
    private Text m_missionDetail;
    [SerializeField]
    private Transform m_patrolSelectButtonContainerT;
    [SerializeField]
    private DriveMissionSelectedVehicleButton m_vehicleButton;
    [SerializeField]
    private DriveMissionPatrolSelectionPage m_patrolSelectionPage;
    [SerializeField]
    private Text m_crimeRateAtStakeText;
    [SerializeField]
    private Button m_cleanupButton;
    [SerializeField]
    private Button m_helicopterButton;
    [SerializeField]
    private Button m_trafficHackButton;
    /// <summary>
    /// These counter labels are not serialized. Awake fills each one with the first Text component
    /// found on or under its power-up button, so every button needs such a Text.
    /// </summary>
    private Text m_puCounterCleanUp;
    private Text m_puCounterHelicopter;
    private Text m_puCounterTrafficHack;
    [SerializeField] public GameObject m_undercoverType;
    [SerializeField] public GameObject m_bulletProofType;
    [SerializeField] public GameObject m_specialType;
    [SerializeField] public GameObject m_speedType;
    [SerializeField] public GameObject m_weightType;
    [SerializeField] public GameObject m_normalType;
    [SerializeField]
    private Text m_textType;
    private CardSystem.Patrol m_selectedPatrol;
    /// <summary>
    /// Selection flags for the three power-ups. The PowerUpPreCall methods toggle them,
    /// UpdateButton draws them, and OnConfirmButtonPressed reads them to decide which items get
    /// registered.
    /// </summary>
    private bool m_isCleanupCallPUSelected;
    private bool m_isHelicopterSelected;
    private bool m_isTrafficHackSelected;
    /// <summary>
    /// Refresh caches this from the drive mission context, and it is passed on to the patrol
    /// selection page.
    /// </summary>
    private DriveMissionConfig m_config;
    /// <summary>
    /// Blocks a second confirm: once it is set, later presses on this instance return early, and
    /// nothing in this class clears it.
    /// </summary>
    private bool m_hasClickedConfirm = false;
    private void Awake() {
        this.m_puCounterCleanUp = this.m_cleanupButton.gameObject.GetComponentInChildren<Text>();
        this.m_puCounterHelicopter = this.m_helicopterButton.gameObject.GetComponentInChildren<Text>();
        this.m_puCounterTrafficHack = this.m_trafficHackButton.gameObject.GetComponentInChildren<Text>();
    }
    public override void OnEnter() {
        base.OnEnter();
        // The last launched patrol is reused only if it is non-null and ready for duty; otherwise
        // the first available patrol is taken. At least one patrol must therefore be available
        // when the page opens.
        CardSystem.Patrol patrol = (!(RosterManager.InstanceDirect.LastSelectedPatrol != null) || !RosterManager.InstanceDirect.LastSelectedPatrol.IsReadyForDuty()) ? RosterManager.InstanceDirect.GetAvailablePatrols()[0] : RosterManager.InstanceDirect.LastSelectedPatrol;
        // OnPatrolSelected also updates the vehicle button, so the starting patrol is shown
        // without any click.
        this.OnPatrolSelected(patrol);
        this.m_vehicleButton.PageActive = true;
        MonoSingleton<MainMenuManager>.Instance.StackPage(this);
    }
    public override void Refresh() {
        // All six type icons are hidden first so that icons from a previous config never linger;
        // the branches below turn back on only the ones that apply.
        this.m_undercoverType.SetActive(false);
        this.m_bulletProofType.SetActive(false);
        this.m_specialType.SetActive(false);
        this.m_normalType.SetActive(false);
        this.m_speedType.SetActive(false);
        this.m_weightType.SetActive(false);
        // The cast is unconditional, so the context entry must hold a DriveMissionConfig or this
        // line throws.
        this.m_config = (DriveMissionConfig)MonoSingleton<DriveMissionManager>.Instance.DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig];
        string locKeyBase = this.m_config.GetLocKeyBase();
        // Title and description keys are the config's base key plus fixed suffixes.
        this.m_titleLabel.text = I2.Loc.ScriptLocalization.Get(locKeyBase + "_Titl", false);
        this.m_missionDetail.text = I2.Loc.ScriptLocalization.Get(locKeyBase + "_Desc", false);
        // Stock is read fresh on every Refresh, so when a purchase callback calls Refresh the
        // counters show the new amounts.
        int cleanUpStock = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuPreCleanUpCrew);
        int helicopterStock = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallHelicopter);
        int trafficHackStock = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallTrafficLightHack);
        this.UpdateButton(this.m_cleanupButton, this.m_puCounterCleanUp, this.m_isCleanupCallPUSelected, cleanUpStock);
        this.UpdateButton(this.m_helicopterButton, this.m_puCounterHelicopter, this.m_isHelicopterSelected, helicopterStock);
        this.UpdateButton(this.m_trafficHackButton, this.m_puCounterTrafficHack, this.m_isTrafficHackSelected, trafficHackStock);
        this.m_crimeRateAtStakeText.text = this.m_config.GetCrimeRateBonus().ToString() + "%";

        // Exactly one primary type is shown, checked in the order normal, fast, heavy. If none of
        // them is recommended, the text says any vehicle and the normal icon is reused. For
        // example, a config recommending both fast and heavy shows only the fast icon and text.
        if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eNormal)) {
            this.m_textType.text = I2.Loc.ScriptLocalization.Get("KeyNormalVehicle", false);
            this.m_normalType.SetActive(true);
        }
        else if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eFast)) {
            this.m_textType.text = I2.Loc.ScriptLocalization.Get("KeyFastVehicle", false);
            this.m_speedType.SetActive(true);
        }
        else if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eHeavy)) {
            this.m_textType.text = I2.Loc.ScriptLocalization.Get("KeyHeavyVehicle", false);
            this.m_weightType.SetActive(true);
        }
        else {
            this.m_textType.text = I2.Loc.ScriptLocalization.Get("KeyAnyVehicle", false);
            this.m_normalType.SetActive(true);
        }

        // Bulletproof, undercover and special are independent extras shown next to the primary
        // icon. A config recommending fast and bulletproof shows both the speed and the
        // bulletproof icons.
        if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eBulletproof)) {
            this.m_bulletProofType.SetActive(true);
        }

        if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eUndercover)) {
            this.m_undercoverType.SetActive(true);
        }

        if (this.m_config.IsVehicleTypeRecommended(CardSystem.EVehicleType.eSpecial)) {
            this.m_specialType.SetActive(true);
        }
    }
    /// <summary>
    /// Shows exactly one of the button's children named Active, Idle and Buy; these children must
    /// exist, or Find returns null and this method throws. With a stock of 0 or less, Buy is shown
    /// whatever the selection flag says. Otherwise Active is shown when selected and Idle when not;
    /// for example, a stock of 3 with no selection shows Idle and the counter reads 3.
    /// </summary>
    private void UpdateButton(Button b, Text t, bool isActive, int stock) {
	    t.text = stock.ToString ();
	    GameObject active = b.transform.Find ("Active").gameObject;
	    GameObject idle = b.transform.Find ("Idle").gameObject;
	    GameObject buy = b.transform.Find ("Buy").gameObject;
	    active.SetActive (false);
	    idle.SetActive (false);
	    buy.SetActive (false);
	    if (stock <= 0) {
		    buy.SetActive (true);
	    } else {
		    active.SetActive (isActive);
		    idle.SetActive (!isActive);
	   }
    }
    /// <summary>
    /// Setup runs before OnEnter so the selection page already has this page and the current config
    /// when it opens.
    /// </summary>
    public void OnPatrolSelectionButtonClicked() {
        bool flag = true;
        if (flag) {
            this.m_patrolSelectionPage.Setup(this, this.m_config);
            this.m_patrolSelectionPage.OnEnter();
            return;
        }
    }
    /// <summary>
    /// Only stores the patrol and updates the vehicle button. The patrol is not recorded as last
    /// selected until the mission launches.
    /// </summary>
    public void OnPatrolSelected(CardSystem.Patrol p) {
        this.m_selectedPatrol = p;
        this.m_vehicleButton.SetPatrol(p);
    }
    /// <summary>
    /// Toggles the cleanup power-up: it deselects if already selected, selects if stock is
    /// positive, and otherwise starts a purchase of one item. The purchase callback adds the item,
    /// calls Refresh to redraw the counters, and saves. The closing UpdateButton call uses the
    /// stock read before any purchase, so the button keeps showing Buy until the callback's Refresh
    /// runs.
    /// </summary>
    private void PowerUpPreCallCleanUpCrew() {
        int amount = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuPreCleanUpCrew);
        if (this.m_isCleanupCallPUSelected) {
            this.m_isCleanupCallPUSelected = false;
        }
        else if (amount > 0) {
            this.m_isCleanupCallPUSelected = true;
        }
        else {
            MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_Cleanup", 0, I2.Loc.ScriptLocalization.Get("PPU_Cleanup", false), delegate
        {
                MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuPreCleanUpCrew, "PPU_Cleanup", 1f, false);
                Refresh();
                PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
                
            }, EEnhancerItemId.PuPreCleanUpCrew);
        }
        UpdateButton(this.m_cleanupButton, this.m_puCounterCleanUp, this.m_isCleanupCallPUSelected, amount);
    }
    /// <summary>
    /// Same toggle and purchase flow as the cleanup handler, using the helicopter item and its own
    /// store key.
    /// </summary>
    private void PowerUpPreCallHelicopter() {
        int amount = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallHelicopter);
        if (this.m_isHelicopterSelected) {
            this.m_isHelicopterSelected = false;
        }
        else if (amount > 0) {
            this.m_isHelicopterSelected = true;
        }
        else {
            MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_Helicopter", 0, I2.Loc.ScriptLocalization.Get("PPU_Helicopter", false), delegate {
                    MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallHelicopter, "PPU_Helicopter", 1f, false);
                    Refresh();
                    PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
                
            }, EEnhancerItemId.PuInCallHelicopter);
        }
        this.UpdateButton(this.m_helicopterButton, this.m_puCounterHelicopter, this.m_isHelicopterSelected, amount);
    }
    /// <summary>
    /// Same toggle and purchase flow as the cleanup handler, using the traffic light hack item and
    /// its own store key.
    /// </summary>
    private void PowerUpPreCallTrafficHack() {
        int amount = (int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallTrafficLightHack);
        if (this.m_isTrafficHackSelected) {
            this.m_isTrafficHackSelected = false;
        }
        else if (amount > 0) {
            this.m_isTrafficHackSelected = true;
        }
        else {
            MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_TrafficLight", 0, I2.Loc.ScriptLocalization.Get("PPU_TrafficLight", false), new System.Action(() => {
                    MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallTrafficLightHack, "PPU_TrafficLight", 1f, false);
                    Refresh();
                    PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
                
            }), EEnhancerItemId.PuInCallTrafficLightHack);
        }
        this.UpdateButton(this.m_trafficHackButton, this.m_puCounterTrafficHack, this.m_isTrafficHackSelected, amount);

    }
    /// <summary>
    /// Clearing the selection also shows the first child of the patrol select container again; when
    /// no patrol is selected, that step is skipped.
    /// </summary>
    public override void OnExit() {
        if (this.m_selectedPatrol != null) {
            this.m_selectedPatrol = null;
            this.m_patrolSelectButtonContainerT.GetChild(0).gameObject.SetActive(true);
        }
        this.m_vehicleButton.PageActive = false;
        this.m_wakeUpTransitioner.OnEnter(1);
    }
    /// <summary>
    /// Stores the patrol as last selected before waiting, so a later OnEnter can reuse it if it is
    /// ready for duty. It then waits for the clip's length, or 2 seconds without a clip, and starts
    /// the mission with that stored patrol.
    /// </summary>
    private IEnumerator LaunchCallEnum(AudioClip audioClip) {
        RosterManager.InstanceDirect.LastSelectedPatrol = this.m_selectedPatrol;
        yield return new WaitForSeconds((!(audioClip == null)) ? audioClip.length : 2f);
        MonoSingleton<DriveMissionManager>.Instance.StartDriveMission(RosterManager.InstanceDirect.LastSelectedPatrol);
    }
    /// <summary>
    /// Does nothing when no patrol is selected or after the first accepted press. The power-up
    /// buttons are disabled so selections cannot change once they are registered.
    /// </summary>
    public void OnConfirmButtonPressed(AudioClip audioClip) {
        if (this.m_selectedPatrol == null) {
            return;
        }

        if (this.m_hasClickedConfirm) {
            return;
        }

        this.m_hasClickedConfirm = true;
        this.m_cleanupButton.interactable = false;
        this.m_helicopterButton.interactable = false;
        this.m_trafficHackButton.interactable = false;

        if (this.m_isCleanupCallPUSelected) {
            MonoSingleton<EnhancerItemStateManager>.Instance.Register(EEnhancerItemId.PuPreCleanUpCrew, true);
        }
        if (this.m_isHelicopterSelected) {
            MonoSingleton<EnhancerItemStateManager>.Instance.Register(EEnhancerItemId.PuInCallHelicopter, true);
        }
        if (this.m_isTrafficHackSelected) {
            MonoSingleton<EnhancerItemStateManager>.Instance.Register(EEnhancerItemId.PuInCallTrafficLightHack, true);
        }
        // The coroutine runs on the mission manager rather than on this page, so it does not
        // depend on this page's GameObject staying active during the wait.
        MonoSingleton<DriveMissionManager>.Instance.StartCoroutine(this.LaunchCallEnum(audioClip));
    }
    /// <summary>
    /// Unstacks before calling OnExit, undoing the StackPage done in OnEnter.
    /// </summary>
    public void OnBackButtonClicked() {
        MonoSingleton<MainMenuManager>.Instance.UnstackPage();
        this.OnExit();
    }
}
