/*
 * Holds the data of one drive mission, identified by a zero-based district index and a mission
 * index, and derives from them its localisation key, equality, required rank and crime rate bonus.
 * Mission type and subtype come from the objectives cache at an index picked by
 * MissionHandler.ChooseGroup. The mission handler prefab is loaded from Resources under a district
 * folder and the asset's own name, and vehicle rules are bitmask tests against m_requiredVehicles.
 * InitSpecialCriminalInfo has to run before GetSelectedCriminalPortraitPath returns a path.
 */
using System.Linq;
using CardSystem;
using UnityEngine;

/// <summary>
/// ScriptableObject for representing Drive Missions, extension of OperationConfig.
/// </summary>
public class DriveMissionConfig : OperationConfig 
{
	public int m_districtIndex;

	[Tooltip("Order inside the District, starts with 1")]
	public int m_missionIndex;

	private MissionHandler m_missionHandler;
	public Vector3	m_positionInMenu;

    [Tooltip("Gacha offer to grant when completing this missions, if empty it will use the random cycle for the district")]
    public string m_missionCompletePrizeId = string.Empty;

    [SerializeField]
    [Tooltip("Types of vehicles required to play this mission. Leave empty for no restriction.")]
    private EVehicleType m_requiredVehicles;

    [SerializeField]
    [Tooltip("Is this mission a Criminal Fight?")]
    private bool m_criminalMission = false;

    [Tooltip("Is this mission a Boss Fight?")]
    [SerializeField]
    private bool m_bossMission;

    [System.Serializable]
    public struct ObjectiveTypesCache
    {		    
		public EMissionType		m_type;
		public EMissionSubType	m_subType;
	}

    private string m_selectedCriminalPath;

    public ObjectiveTypesCache[] m_objectivesTypesCache;

    public override Vector3 GetPositionInMenu()
    {
        return m_positionInMenu;
    }

    public override int GetDistrict()
    {
        return m_districtIndex;
    }

    public override void SetPositionInMenu(Vector3 position)
    {
        m_positionInMenu = position;
    }

    public bool IsEqual(DriveMissionConfig other)
    {
        // Two configs count as equal when both indices match, whichever objects they are, and a
        // null other is never equal.
        return other!=null && m_districtIndex == other.m_districtIndex && m_missionIndex == other.m_missionIndex;
    }

    public bool IsFTUEMission()
    {
        return GameConstants.s_FTUEMissionsIDs.Contains(GetLocKeyBase());
    }

    public bool IsCriminalMission 
    {
        get {
            return m_criminalMission;
        }
    }

    public bool IsBossMission 
    {
        get {
            return m_bossMission;
        }
    }

    public EMissionType GetMissionType()
    {
        return m_objectivesTypesCache[GroupSelected()].m_type;
    }

    public EMissionSubType GetMissionSubType()
    {
        return m_objectivesTypesCache[GroupSelected()].m_subType;
    }

    int GroupSelected()
    {
        return MissionHandler.ChooseGroup(m_objectivesTypesCache.Length);
    }

    public bool IsTrainingMissionType()
    {
        return GetMissionType() == EMissionType.eTraining;
    }


    public static string GetLocKeyBase(int districtIndex, int missionIndex)
    {
        // District 0 with mission 3 gives D1C03: the district is shown one-based and the mission
        // is padded to two digits.
        return string.Format("D{0}C{1:00}",districtIndex+1, missionIndex);
    }

    public string GetLocKeyBase()
    {
        return GetLocKeyBase(m_districtIndex, m_missionIndex);
    }

    public string GetSelectedCriminalPortraitPath()
    {
        return m_selectedCriminalPath;
    }

    /// <summary>
    /// Tells whether we should show special information about criminal (mini manhunt)
    /// </summary>
    public bool ShowSpecialCriminalInfo()
    {
        // True only for criminal or boss missions whose district has reached its
        // completed-missions streak while not all of its criminals are captured.
        return (m_criminalMission || m_bossMission) && PlayerStatsManager.Instance.GetDistrictStats(m_districtIndex).HasReachedMissionsCompletedStreak() && ! GameManager.Instance.AllCriminalCapturedByDistrict(m_districtIndex);
    }

    public void InitSpecialCriminalInfo()
    {
        m_selectedCriminalPath = GameManager.Instance.GetRandomSpecialCriminal(m_districtIndex, m_bossMission);
    }

    public int GetRequiredRank()
    {
        return PlayerStatsManager.Instance.GetRequiredRank(m_districtIndex, m_missionIndex);
    }

    public float GetCrimeRateBonus()
    {
        return PlayerStatsManager.Instance.GetCrimeRatePerMission(m_districtIndex, m_missionIndex);
    }

    MissionHandler GetMissionHandlerPrefab() 
	{    
		string districtPrefabFile;
		// Only districts 0 to 3 have a prefab folder; any other index returns null before anything
		// is loaded.
		switch(m_districtIndex)
		{
		case 0:
			districtPrefabFile = "Downtown";
			break;
		case 1:
			districtPrefabFile = "Suburbs";
			break;
		case 2:
			districtPrefabFile = "Industrial";
			break;
		case 3:
			districtPrefabFile = "Port";
			break;
		default:
			return null;
		}
		// For a config asset named X in district 1, the path is Missions/Suburbs/X.
		string prefabPath ="Missions/" + districtPrefabFile + "/"+this.name.ToString();
		GameObject prefab = Resources.Load<GameObject>(prefabPath);			
		m_missionHandler = prefab.GetComponent<MissionHandler>();
		return m_missionHandler;
	}
    
    public MissionHandler InstantiateMissionHandlerPrefab()
    {
        MissionHandler prefab = GetMissionHandlerPrefab();
        return Instantiate(prefab);
    }

    public bool IsVehicleAllowed(Patrol p)
    {
        EVehicleType type = p.PatrolVehicleInstance.GetDefinition().TypeMask;

        // Every required bit must be in the vehicle's mask: with required bits A and B, a mask
        // holding A, B and C passes and one holding only A fails. An empty requirement always
        // passes.
        return (type & m_requiredVehicles) == m_requiredVehicles;
    }

    public bool IsVehicleTypeRecommended(EVehicleType t)
    {
        // Recommended means sharing at least one bit, so with no required types nothing is
        // recommended.
        return (m_requiredVehicles & t) != 0;
    }
}
