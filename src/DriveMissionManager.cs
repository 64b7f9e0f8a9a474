using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using CardSystem;

public class DriveMissionManager : MonoSingleton<DriveMissionManager>
{
	public Hashtable DriveMissionContext { get; private set; }

	private void Start()
	{
		// Load drive missions configs
		string path = "MissionsConfig";
		DriveMissionConfig[] dmc = Resources.LoadAll<DriveMissionConfig>(path);
		m_driveMissionConfigs = new ArrayList(dmc);

		DriveMissionContext = new Hashtable();

		// Loads the drive missions
		ShowDriveMissions();

        // This will be used when the player completes a mission, so that it is not showed the next time that the player enters the DriveMissionSetup
        MissionHandler.OnMissionCompleted += StoreLastPlayedMission;
	}

    private void StoreLastPlayedMission()
    {
        // It is not necessary to be subscribed to this event anymore
        MissionHandler.OnMissionCompleted -= StoreLastPlayedMission;

        s_lastPlayed = DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig] as DriveMissionConfig;
    }

	private int GetMaxDriveMissionSize()
	{
        // Limits the number of missions given a range depending on the rank (because at rank 1 and 2 there are not many districts or difficulty levels unlocked)
        int rankMissionIndex = Mathf.Clamp(MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank() - 1, 0, s_maxDriveMissionsOnScreen.Length - 1);
		return s_maxDriveMissionsOnScreen[rankMissionIndex];
	}

	private bool IsDriveMissionConfigValid(DriveMissionConfig dmc)
	{
        // Used for debug purposes
        if (m_unlockCheat)
        {
            return dmc.m_districtIndex == MonoSingleton<MainMenuManager>.Instance.CurrentDistrictID;
        }

        return  dmc.m_districtIndex == MonoSingleton<MainMenuManager>.Instance.CurrentDistrictID && // The mission is in the current selected district
				dmc.GetRequiredRank() <= MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank() && // Is the specific player rank
                !dmc.IsEqual(s_lastPlayed); // It is not the last played mission
	}

	private ArrayList Randomize(ArrayList list, int size)
	{
		System.Random r = new System.Random();

		ArrayList rList = new ArrayList();
		for (int i = 0; i < size; ++i)
		{
			object obj;
			do
			{
				obj = list[r.Next(0, list.Count)];
			} 
            while (rList.Contains(obj));

			rList.Add(obj);
		}

		return rList;
	}

	private ArrayList FilterDriveMissionConfigs(ArrayList driveMissionConfigs)
	{
		ArrayList resultConfigs = new ArrayList();

		bool showNonFTUEMissions = true;
        foreach (string FTUEMission in GameConstants.s_FTUEMissionsIDs)
        {
            if (!s_missionsBeaten.Contains(FTUEMission))
            {
                showNonFTUEMissions = false;
                break;
            }
        }

        // Used for debug
        showNonFTUEMissions |= m_unlockCheat;

		for (int i = 0; i < driveMissionConfigs.Count; ++i)
		{
			DriveMissionConfig currentDMC = driveMissionConfigs[i] as DriveMissionConfig;

			if(IsDriveMissionConfigValid(currentDMC))
			{
                if (currentDMC.IsFTUEMission())
                {
                    if (!s_missionsBeaten.Contains(currentDMC.GetLocKeyBase()))
                    {
                        resultConfigs.Add(currentDMC);
                    }
                }
                else if(showNonFTUEMissions)
                {
				    resultConfigs.Add(currentDMC);
                }
			}
		}
		return resultConfigs;
	}
	
	private void RegisterDriveMissionSetupDestPage(MenuTransitionerContainer.MenuTransitioner mt)
	{
		m_driveMissionSetupPage.Refresh();
		m_driveMissionSetupPage.OnEnter();
	}
    public void ShowDriveMissions()
	{
		// Destroys the created buttons if there are any
		foreach (DriveMissionButton driveMissionButton in m_createdButtons)
		{
			Destroy(driveMissionButton.gameObject);
		}
		m_createdButtons.Clear();
		
		// Get the DM configurations
		ArrayList validDMConfig = FilterDriveMissionConfigs(m_driveMissionConfigs);

		// Limit the number of configurations and shuffles the result
		int maxMissionSize = m_unlockCheat ? validDMConfig.Count : GetMaxDriveMissionSize();
		if(maxMissionSize <= validDMConfig.Count)
		{
			validDMConfig = Randomize(validDMConfig, maxMissionSize);
		}

        // Add the special criminal mission to one spot of the other missions
        AddSpecialCriminalMission(validDMConfig);
		
		// Create the drive mission buttons
		for(int i = 0; i < validDMConfig.Count; ++i)
		{
			DriveMissionButton dmb = null;
            DriveMissionConfig dmConfig = validDMConfig[i] as DriveMissionConfig;
            bool pinsColored = true;
			switch(dmConfig.GetMissionType())
			{
				case EMissionType.ePursuit:
					switch (dmConfig.GetMissionSubType())
					{
						case EMissionSubType.eIntimidate:
							dmb = Instantiate(m_intimidateButtonPrefab);
							break;
						case EMissionSubType.eRacing:
							dmb = Instantiate(m_raceButtonPrefab);
                            pinsColored = false;
							break;
						case EMissionSubType.eIllegalRacing:
							dmb = Instantiate(m_illegalRaceButtonPrefab);
                            pinsColored = false;
							break;
						default:
							dmb = Instantiate(m_pursuitButtonPrefab);
							break;
					}
					break;
				case EMissionType.eWaypoint:
					switch (dmConfig.GetMissionSubType())
					{
						case EMissionSubType.eTimeAttack:
							dmb = Instantiate(m_timeAttackButtonPrefab);
                            pinsColored = false;
							break;
						default:
							dmb = Instantiate(m_waypointButtonPrefab);
							break;
					}
					break;
				case EMissionType.eEscort:
					dmb = Instantiate(m_escortButtonPrefab);
					break;
				case EMissionType.eCollect:
					dmb = Instantiate(m_collectorButtonPrefab);
					break;
                case EMissionType.eTreasureHunt:
                    dmb = Instantiate(m_treasureHuntButtonPrefab);
                    break;
                case EMissionType.eTraining:
                    dmb = Instantiate(m_trainingButtonPrefab);
                    break;
				case EMissionType.eMoveToGoal:
					dmb = Instantiate(m_disposalButtonPrefab);
                    pinsColored = false;
					break;
			}

            // If this is the special criminal mission, draw the icon 
            if (dmConfig == m_criminalMissionSelected)
            {
                // Set the special targets in case target is special (boss or criminal)
                dmConfig.InitSpecialCriminalInfo();

                GameObject iconGameObject = Instantiate(m_criminalMissionIconPrefab);
                iconGameObject.transform.SetParent(dmb.transform); // Drawn it as a child to follow its parent
                iconGameObject.transform.localPosition = Vector3.zero;
            }

			dmb.SetConfig(dmConfig, MonoSingleton<MainMenuManager>.Instance.PinsContainerTransform, pinsColored);

			// Add a little bit of translucency
			Animation anim = dmb.transform.GetChild(0).GetComponent<Animation>();
			anim.wrapMode = WrapMode.PingPong;
			anim.Play();

            MenuTransitionerContainer mtc = dmb.GetComponentInChildren<MenuTransitionerContainer>();
            
            mtc.GetMenuTransitioner(0).OnExitEvent += RegisterDriveMissionSetupDestPage;

			m_createdButtons.Add(dmb);
		}
	}

	// Sometimes another mission is replaced by the special boss/criminal of the district
    private void AddSpecialCriminalMission(ArrayList configList)
    {
		int currentDistrict = MonoSingleton<MainMenuManager>.Instance.CurrentDistrictID;
        if (MonoSingleton<GameManager>.Instance.AllCriminalCapturedByDistrict(currentDistrict))
        {
            // Means that all criminals are beaten and no special mission is appended
            // Still, a normal mission should be in this district
            return;
        }

        if (!MonoSingleton<PlayerStatsManager>.Instance.GetDistrictStats(currentDistrict).HasReachedMissionsCompletedStreak())
        {
            // Means that there is not enough streak of completed missions to have the special missions
             RemoveBossFromList(configList);
            return;
        }

        m_criminalMissionSelected = null;

        // 1 - Decides if the one to show is a boss or a special criminal
        System.Func<DriveMissionConfig,bool> whichSpecialMission;
        bool showTheBossMission = MonoSingleton<GameManager>.Instance.ShouldSpawnBoss(currentDistrict);
        if (showTheBossMission)
        {
            whichSpecialMission = (config) => { return config.IsBossMission; };
        }
        else
        {
            whichSpecialMission = (config) => { return config.IsCriminalMission; };
        }
        
        // 2 - Checks if there is any of the special missions in the current list. If there is, it changes its priority and checks the next one in the list (to avoid having two of them)
        bool specialCriminalAlreadyInList = false;
        foreach (DriveMissionConfig config in configList)
        {
            if (whichSpecialMission(config))
            {
                configList.Remove(config);
                configList.Insert(0, config);
                specialCriminalAlreadyInList = true;
                m_criminalMissionSelected = config;
                break;
            }
        }

        // 3 - If there is no criminal mission in the list, searches in all criminal configs and trades it with another mission
        if (!specialCriminalAlreadyInList)
        {
            int randomIndex = UnityEngine.Random.Range(0, m_driveMissionConfigs.Count);
            int configIndex = randomIndex;
            do
            {
                DriveMissionConfig config = m_driveMissionConfigs[configIndex] as DriveMissionConfig;

                if (config.GetDistrict() == currentDistrict && whichSpecialMission(config))
                {
                    if (configList.Count > 0)
                    {
                        configList.RemoveAt(0); // removes the first element (it can be anyone since all of them are random)
                    }
                    configList.Insert(0, config);
                    m_criminalMissionSelected = config;
                    break;
                }
                configIndex = (++configIndex) % m_driveMissionConfigs.Count;
            } while (configIndex != randomIndex);
        }
        
        if (!showTheBossMission)
        {
            RemoveBossFromList(configList);
        }
    }

    private void RemoveBossFromList(ArrayList configList)
    {
        if (m_unlockCheat)
        {
            return;
        }

        // Removes the boss mission of the configList if it does not reach the reputation needed
        List<DriveMissionConfig> validMissionsForTheDistrict = new List<DriveMissionConfig>();
        foreach (DriveMissionConfig config in m_driveMissionConfigs)
        {
            if (IsDriveMissionConfigValid(config) && !configList.Contains(config) && !config.IsBossMission && !config.IsFTUEMission())
            {
                validMissionsForTheDistrict.Add(config);
            }
        }
        for (int i = 0; i < configList.Count; i++)
        {
            DriveMissionConfig config = configList[i] as DriveMissionConfig;

            if (config.IsBossMission)
            {
                configList.RemoveAt(i);
                i--;
                if (validMissionsForTheDistrict.Count > 0)
                {
                    int replacementIndex = UnityEngine.Random.Range(0, validMissionsForTheDistrict.Count);
                    configList.Add(validMissionsForTheDistrict[replacementIndex]);
                    validMissionsForTheDistrict.RemoveAt(replacementIndex);
                }
            }
        }
    }

	public void StartDriveMission(Patrol selectedPatrol)
    {
        DriveMissionConfig selectedMission = DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig] as DriveMissionConfig;
        DriveMissionContext[EDriveMissionContextData.eCurrentDistrict] = MonoSingleton<MainMenuManager>.Instance.CurrentDistrictID;
        DriveMissionContext[EDriveMissionContextData.eSelectedPatrol] = selectedPatrol;
        MonoSingleton<GameManager>.Instance.StartDriveMission(DriveMissionContext);
        // stop the tap timer and check tasks as we're leaving the Front End
        PersistentSingletonComponent<TaskManagement.TaskManager>.InstanceDirect.StopCheckingTasks();
        selectedPatrol.PatrolVehicleInstance.CancelHealing(); // If the patrol's vehicle is being repaired, cancel the repair if any
        MonoSingleton<SwrveEventsManager>.Instance.VehicleSelectionEvent(selectedMission, selectedPatrol.GetDefinition() as PatrolCardDef);
    }

    public void ForceDriveMission(string missionId, bool selectBest)
    {
        int missionIndex = -1;
        DriveMissionConfig selectedMission = null;
        for (int i = 0; i < m_driveMissionConfigs.Count; i++)
        {
            selectedMission = m_driveMissionConfigs[i] as DriveMissionConfig;
            if (selectedMission != null && selectedMission.GetLocKeyBase() == missionId)
            {
                missionIndex = i;
                break;
            }
        }

        if (missionIndex == -1)
        {
            return;
        }

        DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig] = selectedMission;
        int district = selectedMission.GetDistrict();
        DriveMissionContext[EDriveMissionContextData.eCurrentDistrict] = district;
        Patrol selectedPatrol = null;
        if (selectBest)
        {
            // Find the first patrol that you can use on this mission.
            selectedPatrol = RosterManager.InstanceDirect.GetAvailablePatrols().Find(p => selectedMission.IsVehicleAllowed(p));
        }
        if (selectedPatrol == null)
        {
            // in the case the selectBest isn't true or we don't have a patrol that makes sense to choose, force the last used patrol or the top one.
            selectedPatrol = (RosterManager.InstanceDirect.LastSelectedPatrol == null) ? RosterManager.InstanceDirect.GetAvailablePatrols()[0] : RosterManager.InstanceDirect.LastSelectedPatrol;
        }
        RosterManager.InstanceDirect.LastSelectedPatrol = selectedPatrol;
        DriveMissionContext[EDriveMissionContextData.eSelectedPatrol] = selectedPatrol;
        MonoSingleton<GameManager>.Instance.StartDriveMission(DriveMissionContext);
        // stop the tap timer and check tasks as we're leaving the Front End
        PersistentSingletonComponent<TaskManagement.TaskManager>.InstanceDirect.StopCheckingTasks();
        selectedPatrol.PatrolVehicleInstance.CancelHealing(); // If the patrol's vehicle is being repaired, cancel the repair if any
    }

    protected override void DoOnDestroy()
    {
        base.DoOnDestroy();

        for(int i=0; i<m_createdButtons.Count; ++i)
        {
            DriveMissionButton dmb = m_createdButtons[i] as DriveMissionButton;
            MenuTransitionerContainer mtc = dmb.GetComponentInChildren<MenuTransitionerContainer>();
            
            mtc.GetMenuTransitioner(0).OnExitEvent -= RegisterDriveMissionSetupDestPage;
        }
    }

    public void UnlockMissions()
    {
        m_unlockCheat = !m_unlockCheat;

        ShowDriveMissions();
    }

    [SaveData]
	public static List<string> s_missionsBeaten = new List<string>();

    [Export("MaxDriveMissionsOnScreen", 4)]
    private static int[] s_maxDriveMissionsOnScreen;

    private static DriveMissionConfig s_lastPlayed = null;

    [SerializeField]
	private DriveMissionSetupPage m_driveMissionSetupPage = null;

	// Prefabs
	[SerializeField]
	private DriveMissionButton m_storyButtonPrefab;
    [SerializeField]
    private GameObject m_criminalMissionIconPrefab;

    [SerializeField]
	private DriveMissionButton m_pursuitButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_intimidateButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_waypointButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_timeAttackButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_escortButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_collectorButtonPrefab;
    [SerializeField]
    private DriveMissionButton m_treasureHuntButtonPrefab;
    [SerializeField]
    private DriveMissionButton m_trainingButtonPrefab;
    [SerializeField]
	private DriveMissionButton m_disposalButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_raceButtonPrefab;
	[SerializeField]
	private DriveMissionButton m_illegalRaceButtonPrefab;

	private ArrayList m_driveMissionConfigs;
	private ArrayList m_createdButtons = new ArrayList();

    private DriveMissionConfig m_criminalMissionSelected;

	private bool m_unlockCheat = false;
}
