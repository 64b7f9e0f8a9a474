/*
 * Shows a mission objective popup with a localized title and description and the icon and
 * description pair that matches the mission type and subtype. Each show starts two coroutines: one
 * opens the popup's MenuTransitionerContainer once the game is no longer paused, and the other
 * clears m_isShowingObjectivePopup and turns slow motion off after two seconds. The first show
 * also sets the special criminal banner and may spawn a helicopter decal, while later shows switch
 * slow motion on instead. Start must have cached the container before the first show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MissionObjectiveStartPopUp : MonoSingleton <MissionObjectiveStartPopUp>
{
    [SerializeField]
    private Text m_objectivePopupTitleText;
    [SerializeField]
    private Text m_objectivePopupDesText;
    [SerializeField]
    private GameObject m_specialCriminalBanner;
    [SerializeField]
    private GameObject m_ObjectivePopup;
    [SerializeField]
    private HelicopterDecalHandler     m_helicopterDecalPrefab;

    // MISSION TYPE ICON
    [SerializeField]    private GameObject  m_iconPursuit;
    [SerializeField]    private GameObject  m_iconIntimidate;
    [SerializeField]    private GameObject  m_iconTraining;
    [SerializeField]    private GameObject  m_iconDisposal;
    [SerializeField]    private GameObject  m_iconEscort;
    [SerializeField]    private GameObject  m_iconCollect;
    [SerializeField]    private GameObject  m_iconTreasure;
    [SerializeField]    private GameObject  m_iconWaypoint;
    [SerializeField]    private GameObject  m_iconTimeAttack;
    // PURSUIT SUBTYPE ICON
    [SerializeField]    private GameObject  m_iconRace;
    [SerializeField]    private GameObject  m_iconIllegalRace;
    // MISSION TYPE ICON DESC
    [SerializeField]    private GameObject m_iconPursuitDesc;
    [SerializeField]    private GameObject m_iconIntimidateDesc;
    [SerializeField]    private GameObject m_iconTrainingDesc;
    [SerializeField]    private GameObject m_iconDisposalDesc;
    [SerializeField]    private GameObject m_iconEscortDesc;
    [SerializeField]    private GameObject m_iconCollectDesc;
    [SerializeField]    private GameObject m_iconTreasureDesc;
    [SerializeField]    private GameObject m_iconWaypointDesc;
    [SerializeField]    private GameObject m_iconTimeAttackDesc;
    // PURSUIT SUBTYPE ICON DESC
    [SerializeField]    private GameObject m_iconRaceDesc;
    [SerializeField]    private GameObject m_iconIllegalRaceDesc;

    [SerializeField]    private Animation  m_startFoundAnimation;

    /// <summary>
    /// Cached in Start from m_ObjectivePopup and passed to WaitUntilUnpause, so it is still null if
    /// a show happens before Start.
    /// </summary>
    private MenuTransitionerContainer m_mtcPopupMissionDescription;

    /// <summary>
    /// Other code can read this flag; it is true from each show until that show's two-second
    /// coroutine ends.
    /// </summary>
    [HideInInspector]   public bool m_isShowingObjectivePopup = false;

    /// <summary>
    /// Only the first show after this component is created takes the banner and helicopter branch.
    /// </summary>
    private bool        m_firstTime = true;

    void Start()
    {
        m_mtcPopupMissionDescription = m_ObjectivePopup.GetComponent<MenuTransitionerContainer>();
    }

    public void ShowObjectivePopup(string titlePopup, string descriptionPopUp, EMissionType missionType, EMissionSubType missionSubtype)
    {
        // The first show skips slow motion, but WaitAndHideObjectivePopup still calls
        // SetSlowMotion(false) for it.
        if (m_firstTime)
        {
            // Banner visibility follows the current mission config, and is set only when a banner
            // is assigned.
            if (m_specialCriminalBanner)
            {
                DriveMissionConfig currentMission = GameManager.Instance.GetCurrentMissionConfig();
                m_specialCriminalBanner.SetActive(currentMission.ShowSpecialCriminalInfo());
            }

            // The helicopter decal is spawned only while the call-helicopter enhancer is active,
            // and plays against the player transform.
            if (EnhancerItemStateManager.Instance.IsActive(EEnhancerItemId.PuInCallHelicopter))
            {
                var heli = Instantiate(m_helicopterDecalPrefab);
                heli.PlayAnimation(MissionHandler.s_playerTransform);
            }

            m_firstTime = false;
        }
        else
        {
            PauseManager.Instance.SetSlowMotion(true);
        }

        // Both arguments are localization terms, looked up through I2 Localization rather than
        // shown as given.
        m_objectivePopupTitleText.text = I2.Loc.ScriptLocalization.Get(titlePopup);
        m_objectivePopupDesText.text = I2.Loc.ScriptLocalization.Get(descriptionPopUp);

        // Opening is deferred, while the flag and icons below are set at once.
        StartCoroutine(WaitUntilUnpause(m_mtcPopupMissionDescription));

        m_isShowingObjectivePopup = true;
        ActivateIcon(missionType, missionSubtype);
        StartCoroutine(WaitAndHideObjectivePopup());
    }

    private IEnumerator WaitAndHideObjectivePopup()
    {
        yield return RealTime.WaitForSeconds(2.0f);
        m_isShowingObjectivePopup = false;
        PauseManager.Instance.SetSlowMotion(false);
    }

    private IEnumerator WaitUntilUnpause(MenuTransitionerContainer mtc)
    {
        // WaitForSeconds counts scaled game time; the loop after it polls once per frame until
        // PauseManager reports unpaused, so a popup requested while paused opens only on resume.
        yield return new WaitForSeconds(0.25f);
        while (PauseManager.Instance.IsPaused) yield return null;

        mtc.OnEnter(0);
    }

    /// <summary>
    /// Every icon and description is disabled first so one left from an earlier show does not stay
    /// visible next to the new one.
    /// </summary>
    private void ActivateIcon(EMissionType missionType, EMissionSubType missionSubtype)
    {
        // disable all icon
        m_iconPursuit.SetActive(false);
        m_iconIntimidate.SetActive(false);
        m_iconTraining.SetActive(false);
        m_iconDisposal.SetActive(false);
        m_iconEscort.SetActive(false);
        m_iconCollect.SetActive(false);
        m_iconTreasure.SetActive(false);
        m_iconWaypoint.SetActive(false);
        m_iconTimeAttack.SetActive(false);
        m_iconRace.SetActive(false);
        m_iconIllegalRace.SetActive(false);

        // disable all icon desc
        m_iconPursuitDesc.SetActive(false);
        m_iconIntimidateDesc.SetActive(false);
        m_iconTrainingDesc.SetActive(false);
        m_iconDisposalDesc.SetActive(false);
        m_iconEscortDesc.SetActive(false);
        m_iconCollectDesc.SetActive(false);
        m_iconTreasureDesc.SetActive(false);
        m_iconWaypointDesc.SetActive(false);
        m_iconTimeAttackDesc.SetActive(false);
        m_iconRaceDesc.SetActive(false);
        m_iconIllegalRaceDesc.SetActive(false);

        switch (missionType)
        {
            // A check mission leaves every icon hidden, as does any type not listed in this
            // switch.
            case EMissionType.eCheck:

                break;
            case EMissionType.eCollect:
                m_iconCollect.SetActive(true);
                m_iconCollectDesc.SetActive(true);
                break;
            case EMissionType.eEscort:
                m_iconEscort.SetActive(true);
                m_iconEscortDesc.SetActive(true);
                break;
            // Pursuit picks a subtype pair for intimidate, racing and illegal racing, and falls
            // back to the plain pursuit pair otherwise.
            case EMissionType.ePursuit:
                switch (missionSubtype)
                {
                    case EMissionSubType.eIntimidate:
                        m_iconIntimidate.SetActive(true);
                        m_iconIntimidateDesc.SetActive(true);
                        break;
                    case EMissionSubType.eRacing:
                        m_iconRace.SetActive(true);
                        m_iconRaceDesc.SetActive(true);
                        break;
                    case EMissionSubType.eIllegalRacing:
                        m_iconIllegalRace.SetActive(true);
                        m_iconIllegalRaceDesc.SetActive(true);
                        break;
                    default:
                        m_iconPursuit.SetActive(true);
                        m_iconPursuitDesc.SetActive(true);
                        break;
                }
                break;
            case EMissionType.eTraining:
                m_iconTraining.SetActive(true);
                m_iconTrainingDesc.SetActive(true);
                break;
            case EMissionType.eTreasureHunt:
                m_iconTreasure.SetActive(true);
                m_iconTreasureDesc.SetActive(true);
                break;
            // Waypoint shows the time attack pair only for that subtype, and the waypoint pair for
            // any other.
            case EMissionType.eWaypoint:
                switch (missionSubtype)
                {
                    case EMissionSubType.eTimeAttack:
                        m_iconTimeAttack.SetActive(true);
                        m_iconTimeAttackDesc.SetActive(true);
                        break;
                    default:
                        m_iconWaypoint.SetActive(true);
                        m_iconWaypointDesc.SetActive(true);
                        break;
                }
                break;
            // A move-to-goal mission shows the disposal pair.
            case EMissionType.eMoveToGoal:
                m_iconDisposal.SetActive(true);
                m_iconDisposalDesc.SetActive(true);
                break;
        }
    }

    public void ShowStar()
    {
        m_startFoundAnimation.Play();
    }
}
