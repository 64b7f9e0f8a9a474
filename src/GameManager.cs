/*
 * GameManager is the persistent game controller. It starts the splash sequence, moves between the
 * main menu and drive missions through an intermediate loading scene, and holds the mission
 * context Hashtable that the mission accessors read. It also tracks captured criminals.
 * Per-district name lists are parsed at Start, and a global bit index is derived from each name's
 * position. Gangs are consecutive groups of five names, and prize bits are kept per gang. Saved
 * fields are persisted through SaveDataManager after captures and prize claims. It also holds the
 * respect bonus configs, the static time multiplier used by the real-time animation coroutines,
 * and a reference-counted loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoSingleton<GameManager>
{
	public delegate void OnCriminalCaptured();

	public delegate void OnTimeMultiplierUpdated(float timeMultiplier);

	[Serializable]
	public struct DistrictSuspectConfig
	{
		/// <summary>
		/// Text with one criminal prefab name per line; ParsePathsList splits it on CR/LF and drops
		/// blank lines.
		/// </summary>
		public TextAsset m_criminalsPrefabs;

		[Tooltip("Lenght must be 3 (criminals list lenght / 5 criminals per gang)")]
		public string[] m_gatchaOfferIds;
	}

	private enum EGameState
	{
		eSplash,
		eLoading,
		eMainMenu,
		eMission
	}

	/// <summary>
	/// Each district list is cut into consecutive groups of this size, and the last name of each
	/// group is treated as the boss by GetRandomSpecialCriminal.
	/// </summary>
	public const int c_criminalsPerGang = 5;

	[SaveData]
	private bool m_isSocialPlatformSignInAlreadyAttempted;

	/// <summary>
	/// Static, so SetLoadingCanvas must run before the first ShowLoadingScreen call, which
	/// dereferences it.
	/// </summary>
	private static GameObject m_loading;

	public PowerUpConfig m_powerUpConfig;

	public District[] m_defaultDistrictDefinition;

	public DistrictStats[] m_defaultDistrictStats;

	public GameObject m_playerDefeatedFXPrefab;

	public GameObject m_nearMissPrefab;

	/// <summary>
	/// Set by StartDriveMission so the next OnLevelWasLoaded knows to hook InitMission; it is
	/// cleared once the hook is attached.
	/// </summary>
	private bool m_loadingMission;

	/// <summary>
	/// Keyed by EDriveMissionContextData and null until StartDriveMission runs. Every accessor
	/// below except GetCurrentDriveMissionDistrict reads it without a null check.
	/// </summary>
	private Hashtable m_driveMissionContext;

	[SaveData]
	private int m_sessionCounter;

	[SerializeField]
	private DistrictSuspectConfig[] m_criminalsPrefabs;

	/// <summary>
	/// One parsed name array per district, at the same index as m_criminalsPrefabs.
	/// GetIndexOfCriminal derives capture bit positions from these positions, so reordering the
	/// text assets moves saved bits.
	/// </summary>
	private string[][] m_criminalsListsPerDistrict;

	[SaveData]
	private Utilities.ExtendedBitMask CapturedCriminalsBitmask;

	[SaveData]
	private long m_capturedCriminalsCount;

	[SaveData]
	private int CriminalPrizeReclaimedBitMask;

	[Export("CapturedCriminalRange", 11)]
	private long[] m_capturedCriminalRanges;

	[Export("CapturedCriminalRangeRankKey", 11)]
	private string[] m_capturedCriminalRangeRankKeys;

	[Tooltip("Bonus for drifting for at least 2 seconds")]
	[SerializeField]
	private BonusConfig m_longSkidBonus;

	[SerializeField]
	[Tooltip("Bonus for drifting for at least 4 seconds")]
	private BonusConfig m_doughnutBonus;

	[Tooltip("Bonus for colliding against a suspect")]
	[SerializeField]
	private BonusConfig m_bumpBonus;

	[Tooltip("Bonus for doing a Pit manouver")]
	[SerializeField]
	private BonusConfig m_pitBonus;

	[Tooltip("Bonus for driving at max speed for over 5 seconds")]
	[SerializeField]
	private BonusConfig m_highSpeedBonus;

	[Tooltip("Bonus for doing a Special Ending")]
	[SerializeField]
	private BonusConfig m_specialEndingBonus;

	[Tooltip("Bonus for Escorting a vehicle for 1 second")]
	[SerializeField]
	private BonusConfig m_escortingBonus;

	[SerializeField]
	[Tooltip("Bonus for Intimidating a vehicle for 1 second")]
	private BonusConfig m_intimidatingBonus;

	[Tooltip("Bonus for moving an object to a specific goal")]
	[SerializeField]
	private BonusConfig m_moveToGoalBonus;

	[Tooltip("Bonus for passing near a vehicle at high speed")]
	[SerializeField]
	private BonusConfig m_nearMissBonus;

	[Tooltip("Invincibility time after hit a building")]
	[SerializeField]
	public float m_slowdownFactorBuildingHit;

	[SerializeField]
	private DialogPopupType m_temeraryDrivingPopupType;

	[SerializeField]
	private DialogPopupType m_explainSpikesPUPopupType;

	[SerializeField]
	private DialogPopupType m_explainPitManeuverPUPopupType;

	[SerializeField]
	private DialogPopupType m_explainHonorArmorPUPopupType;

	[SerializeField]
	private DialogPopupType m_explainGoldWatchPUPopupType;

	[SerializeField]
	private DialogPopupType m_explainRewardPopupType;

	[SaveData]
	private int[] m_districtPosReward = new int[]
	{
		-1,
		-1,
		-1,
		-1
	};

	[SerializeField]
	private float m_delayBeforeShowingTally = 1f;

	[SerializeField]
	private int m_memoryForFavoriteVehicles = 20;

	[Tooltip("Should be smaller than Doughnut!!!!")]
	public float m_longSkidTimer = 2f;

	[Tooltip("Should be bigger than Long Skid!!!!")]
	public float m_doughnutTimer = 4f;

	[Tooltip("Max damage to the player when hit a building")]
	[SerializeField]
	public int m_buildingDamage = 10;

	[Tooltip("Invincibility time after hit a building")]
	[SerializeField]
	public float m_invincibilityTimeBuildingHit = 3f;

	public float m_belowHealthPartsPerUnit = 0.25f;

	private Coroutine m_refLoopAnimation;

	/// <summary>
	/// ShowLoadingScreen keeps the canvas active while this count is above zero, so show and hide
	/// calls must be paired.
	/// </summary>
	private static int m_showLoadingRefCount;

	/// <summary>
	/// Read every frame by both animation coroutines; changed only through MultiplyTime and
	/// ResetMultiplyTime.
	/// </summary>
	private static float m_timeMultiplier = 1f;

	public bool IsSocialPlatformSignInAlreadyAttempted
	{
		get
		{
			return this.m_isSocialPlatformSignInAlreadyAttempted;
		}
		set
		{
			this.m_isSocialPlatformSignInAlreadyAttempted = value;
		}
	}

	public float DelayBeforeShowingTally
	{
		get
		{
			return this.m_delayBeforeShowingTally;
		}
	}

	public int SessionCounter
	{
		get
		{
			return this.m_sessionCounter;
		}
	}

	public long CapturedCriminals
	{
		get
		{
			return this.m_capturedCriminalsCount;
		}
	}

	public int MemoryForFavoriteVehicles
	{
		get
		{
			return this.m_memoryForFavoriteVehicles;
		}
	}

	public event GameManager.OnTimeMultiplierUpdated onTimeMultiplierUpdatedEvent;

	public event GameManager.OnCriminalCaptured onCriminalCapturedEvent;

	/// <summary>
	/// Criminal lists must be parsed here before anything asks about captures, since every capture
	/// query walks m_criminalsListsPerDistrict.
	/// </summary>
	private void Start()
	{
		GameConstants.Init();
		// The save system may already have restored this field; it is only created when nothing
		// was loaded.
		if (this.CapturedCriminalsBitmask == null)
		{
			this.CapturedCriminalsBitmask = new Utilities.ExtendedBitMask();
		}
		if (this.m_criminalsPrefabs != null && this.m_criminalsPrefabs.Length > 0)
		{
			this.m_criminalsListsPerDistrict = new string[this.m_criminalsPrefabs.Length][];
			for (int i = 0; i < this.m_criminalsPrefabs.Length; i++)
			{
				// ParsePathsList replaces this array with the split text on the next line, so the
				// final length comes from the asset.
				this.m_criminalsListsPerDistrict[i] = new string[15];
				this.ParsePathsList(i);
			}
		}
		this.StartSplashScreenSequence();
		MonoSingleton<PlayerStatsManager>.Instance.UpdateTitle();
		// Counts one session per GameManager Start; marked SaveData, so it accumulates across
		// runs.
		this.m_sessionCounter++;
	}

	/// <summary>
	/// Maps each respect type to its inspector-configured bonus; any other value gets a new default
	/// BonusConfig rather than null.
	/// </summary>
	public BonusConfig GetRespectBonusConfig(RespectTypeEarn type)
	{
		BonusConfig result;
		switch (type)
		{
		case RespectTypeEarn.LongSkid:
			result = this.m_longSkidBonus;
			return result;
		case RespectTypeEarn.Doughnut:
			result = this.m_doughnutBonus;
			return result;
		case RespectTypeEarn.Bump:
			result = this.m_bumpBonus;
			return result;
		case RespectTypeEarn.PIT:
			result = this.m_pitBonus;
			return result;
		case RespectTypeEarn.HighSpeed:
			result = this.m_highSpeedBonus;
			return result;
		case RespectTypeEarn.SpecialEnding:
			result = this.m_specialEndingBonus;
			return result;
		case RespectTypeEarn.Escorting:
			result = this.m_escortingBonus;
			return result;
		case RespectTypeEarn.Intimidating:
			result = this.m_intimidatingBonus;
			return result;
		case RespectTypeEarn.MoveToGoal:
			result = this.m_moveToGoalBonus;
			return result;
		case RespectTypeEarn.NearMiss:
			result = this.m_nearMissBonus;
			return result;
		default:
			result = new BonusConfig();
			return result;
		}
	}

	private void ParsePathsList(int districtID)
	{
		char[] separator = new char[]
		{
			'\r',
			'\n'
		};
		this.m_criminalsListsPerDistrict[districtID] = this.m_criminalsPrefabs[districtID].m_criminalsPrefabs.text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// Marks one gang's prize as claimed. When every gang across all districts has had its prize
	/// claimed, it wipes capture and prize bits so the collection starts over, then saves. A
	/// negative district is ignored.
	/// </summary>
	public void ClaimPrizeAllCaptured(int districtId, int section)
	{
		if (districtId < 0)
		{
			return;
		}
		int gangsPerDistrict = this.m_criminalsListsPerDistrict[districtId].Length / GameManager.c_criminalsPerGang;
		// For example, with 15 names per district there are 3 gangs, so district 1 section 2 gives
		// prize index 5.
		int prizeIndex = districtId * gangsPerDistrict + section;
		this.CriminalPrizeReclaimedBitMask |= 1 << (prizeIndex & 31);
		int claimedCount = 0;
		// Counts set bits by testing the low bit and shifting right until the mask is empty.
		for (int mask = this.CriminalPrizeReclaimedBitMask; mask != 0; mask >>= 1)
		{
			claimedCount += mask % 2;
		}
		int currentGangs;
		int totalGangs;
		this.GetGangsInfo(out currentGangs, out totalGangs);
		// totalGangs is the sum over all districts of names / 5, so the reset happens only once
		// every gang prize has been claimed.
		if (claimedCount == totalGangs)
		{
			this.ClearCriminalsCaptured();
		}
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
	}

	private void ClearCriminalsCaptured()
	{
		this.CriminalPrizeReclaimedBitMask = 0;
		this.CapturedCriminalsBitmask.FillMask(0);
	}

	public void ReportLeaderboardScore()
	{
		if (PersistentSingletonComponent<FacebookManager>.InstanceDirect.IsFBLoggedIn())
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary["score"] = MonoSingleton<GameManager>.Instance.CapturedCriminals.ToString();
			Facebook.Unity.FB.API("/me/scores", Facebook.Unity.HttpMethod.POST, null, dictionary);
		}
	}

	/// <summary>
	/// Unknown names (index -1) change nothing locally. For a known name, it sets the bit, bumps
	/// the lifetime count, posts the score and saves before raising onCriminalCapturedEvent, so
	/// listeners see persisted state.
	/// </summary>
	public void CaptureCriminal(string prefabName)
	{
		int index = this.GetIndexOfCriminal(prefabName);
		if (index >= 0)
		{
			this.CapturedCriminalsBitmask.SetBit(index, 1);
			this.m_capturedCriminalsCount += 1L;
			this.ReportLeaderboardScore();
			MonoSingleton<PlayerStatsManager>.Instance.JustCapturedFlagForCriminal = true;
			PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
			if (this.onCriminalCapturedEvent != null)
			{
				this.onCriminalCapturedEvent();
			}
		}
		// Sent for every call, including unknown names, with index -1 in that case.
		MonoSingleton<SwrveEventsManager>.Instance.CriminalCapturedEvent(this.GetCurrentMissionConfig(), prefabName, index, HUDManager.s_failRetryCounter);
	}

	public string GetGatchaOfferCapturedSuspects(int districtId, int section)
	{
		return this.m_criminalsPrefabs[districtId].m_gatchaOfferIds[section];
	}

	public List<string> GetSuspectsByDistrict(int idDistrict)
	{
		List<string> list = new List<string>();
		// Returned as a new list so callers can alter it without touching the parsed array.
		list.AddRange(this.m_criminalsListsPerDistrict[idDistrict]);
		return list;
	}

	public bool IsCriminalCaptured(string prefabName)
	{
		int indexOfCriminal = this.GetIndexOfCriminal(prefabName);
		return indexOfCriminal >= 0 && this.CapturedCriminalsBitmask.GetBit(indexOfCriminal) != 0;
	}

	/// <summary>
	/// Picks a target from the first gang that is not fully captured. A boss request returns that
	/// gang's fifth name, even if it is already captured. Otherwise it returns a random uncaptured
	/// one of the first four names, removing captured picks until none remain. string.Empty means
	/// every gang is complete or all four regular members are already taken.
	/// </summary>
	public string GetRandomSpecialCriminal(int district, bool isBoss)
	{
		List<string> suspectsByDistrict = this.GetSuspectsByDistrict(district);
		// This is an element index (0, 5, 10, …), not a section number, so it can be used directly
		// as the GetRange start.
		int sectionStart = this.LastUncompleteSectionIndex(district);
		if (sectionStart >= suspectsByDistrict.Count)
		{
			return string.Empty;
		}
		List<string> gang = suspectsByDistrict.GetRange(sectionStart, GameManager.c_criminalsPerGang);
		if (isBoss)
		{
			return gang[gang.Count - 1];
		}
		System.Random random = new System.Random();
		List<string> candidates = new List<string>(gang.GetRange(0, 4));
		while (candidates.Count > 0)
		{
			int index = random.Next(candidates.Count);
			string candidate = candidates[index];
			if (!MonoSingleton<GameManager>.Instance.IsCriminalCaptured(candidate))
			{
				return candidate;
			}
			candidates.Remove(candidate);
		}
		return string.Empty;
	}

	/// <summary>
	/// True when exactly four of the first incomplete gang's five members are captured. With the
	/// usual flow, where the boss is only requested last, that means the four regular members are
	/// done and the boss remains.
	/// </summary>
	public bool ShouldSpawnBoss(int district)
	{
		List<string> suspectsByDistrict = this.GetSuspectsByDistrict(district);
		int sectionStart = this.LastUncompleteSectionIndex(district);
		if (sectionStart >= suspectsByDistrict.Count)
		{
			return false;
		}
		List<string> gang = suspectsByDistrict.GetRange(sectionStart, GameManager.c_criminalsPerGang);
		int capturedCount = 0;
		foreach (string prefabName in gang)
		{
			if (this.IsCriminalCaptured(prefabName))
			{
				capturedCount++;
			}
		}
		return capturedCount == 4;
	}

	/// <summary>
	/// total counts whole gangs across all districts (names / 5); current counts gangs whose five
	/// members are all captured. The inner counter resets at each group boundary.
	/// </summary>
	public void GetGangsInfo(out int current, out int total)
	{
		total = 0;
		current = 0;
		string[][] criminalsListsPerDistrict = this.m_criminalsListsPerDistrict;
		for (int i = 0; i < criminalsListsPerDistrict.Length; i++)
		{
			string[] suspects = criminalsListsPerDistrict[i];
			total += suspects.Length / GameManager.c_criminalsPerGang;
			int capturedInGang = 0;
			for (int j = 0; j < suspects.Length; j++)
			{
				capturedInGang += ((!this.IsCriminalCaptured(suspects[j])) ? 0 : 1);
				if ((j + 1) % GameManager.c_criminalsPerGang == 0)
				{
					if (capturedInGang == GameManager.c_criminalsPerGang)
					{
						current++;
					}
					capturedInGang = 0;
				}
			}
		}
	}

	/// <summary>
	/// Uses the same index formula as ClaimPrizeAllCaptured; C# masks an int shift count to its low
	/// five bits, matching the &amp; 31 there.
	/// </summary>
	public bool WasPrizeClaimed(int DistrictId, int section)
	{
		int gangsPerDistrict = this.m_criminalsListsPerDistrict[DistrictId].Length / GameManager.c_criminalsPerGang;
		int prizeIndex = DistrictId * gangsPerDistrict + section;
		return (this.CriminalPrizeReclaimedBitMask & 1 << prizeIndex) != 0;
	}

	/// <summary>
	/// Hands out the current district's mission rewards in rotation. The first call starts at a
	/// random position, and later calls step forward and wrap to 0. For example, with 3 rewards and
	/// a random start of 2, the next call moves to 3, which wraps to 0. Reward lists are keyed by
	/// district + 1, and the position is saved so the rotation continues across sessions.
	/// </summary>
	public string GetMissionRewardGatchaID()
	{
		int currentDriveMissionDistrict = this.GetCurrentDriveMissionDistrict();
		int rewardKey = currentDriveMissionDistrict + 1;
		Dictionary<int, List<string>> missionRewardsIDs = MonoSingleton<CardSystem.CardDatabase>.Instance.GetMissionRewardsIDs();
		if (this.m_districtPosReward[currentDriveMissionDistrict] == -1)
		{
			this.m_districtPosReward[currentDriveMissionDistrict] = UnityEngine.Random.Range(0, missionRewardsIDs[rewardKey].Count);
		}
		else
		{
			this.m_districtPosReward[currentDriveMissionDistrict]++;
			if (this.m_districtPosReward[currentDriveMissionDistrict] >= missionRewardsIDs[rewardKey].Count)
			{
				this.m_districtPosReward[currentDriveMissionDistrict] = 0;
			}
		}
		return missionRewardsIDs[currentDriveMissionDistrict + 1][this.m_districtPosReward[currentDriveMissionDistrict]];
	}

	public bool AllCriminalCapturedByDistrict(int idDistrict)
	{
		List<string> suspectsByDistrict = this.GetSuspectsByDistrict(idDistrict);
		foreach (string prefabName in suspectsByDistrict)
		{
			if (!this.IsCriminalCaptured(prefabName))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// section is the gang number; GetRange throws if the district list has fewer than (section +
	/// 1) * 5 names.
	/// </summary>
	public bool AllCriminalCapturedBySection(int idDistrict, int section)
	{
		int index = section * GameManager.c_criminalsPerGang;
		List<string> gang = this.GetSuspectsByDistrict(idDistrict).GetRange(index, GameManager.c_criminalsPerGang);
		foreach (string prefabName in gang)
		{
			if (!this.IsCriminalCaptured(prefabName))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns the start element of the first gang with an uncaptured member. If every gang is
	/// complete, it returns the list length, which callers treat as "nothing left".
	/// </summary>
	public int LastUncompleteSectionIndex(int districtIndex)
	{
		int section = 0;
		int i;
		for (i = 0; i < this.m_criminalsListsPerDistrict[districtIndex].Length; i += GameManager.c_criminalsPerGang)
		{
			if (!this.AllCriminalCapturedBySection(districtIndex, section))
			{
				return i;
			}
			section++;
		}
		return i;
	}

	public float GetCapturedCriminalsRatio(int district, out int current, out int total)
	{
		List<string> suspectsByDistrict = this.GetSuspectsByDistrict(district);
		total = suspectsByDistrict.Count;
		current = 0;
		foreach (string prefabName in suspectsByDistrict)
		{
			if (this.IsCriminalCaptured(prefabName))
			{
				current++;
			}
		}
		// An empty district list gives 0f / 0f here, which is NaN.
		return (float)current / (float)total;
	}

	/// <summary>
	/// Marks every bit captured and sets the lifetime count to gangs × 5. It raises the same
	/// notifications as a single capture, guarding main-menu calls because that manager may not
	/// exist outside the menu scene, then saves.
	/// </summary>
	public void CaptureAllCriminal()
	{
		this.CapturedCriminalsBitmask.FillMask(1);
		int current;
		int total;
		this.GetGangsInfo(out current, out total);
		this.m_capturedCriminalsCount = (long)(total * GameManager.c_criminalsPerGang);
		MonoSingleton<PlayerStatsManager>.Instance.JustCapturedFlagForCriminal = true;
		if (MonoSingleton<MainMenuManager>.Instance != null)
		{
			MonoSingleton<MainMenuManager>.Instance.SetCriminalNotification(true);
		}
		if (this.onCriminalCapturedEvent != null)
		{
			this.onCriminalCapturedEvent();
		}
		if (MonoSingleton<MainMenuManager>.Instance != null)
		{
			MonoSingleton<MainMenuManager>.Instance.CheckForNewTitle();
		}
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
	}

	/// <summary>
	/// Scans districts in order and returns the first match. The index is district length ×
	/// district + slot, so with 15 names per district, district 1 slot 3 maps to bit 18.
	/// </summary>
	private int GetIndexOfCriminal(string prefabName)
	{
		if (prefabName == null)
		{
			return -1;
		}
		for (int i = 0; i < this.m_criminalsListsPerDistrict.Length; i++)
		{
			for (int j = 0; j < this.m_criminalsListsPerDistrict[i].Length; j++)
			{
				if (this.m_criminalsListsPerDistrict[i][j].Equals(prefabName))
				{
					return this.m_criminalsListsPerDistrict[i].Length * i + j;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Steps past every threshold from entry 1 onward that the count has reached, then returns the
	/// key before the first unmet one. For example, with ranges {0, 10, 50} and 12 captures, it
	/// stops at 50 and returns key 1.
	/// </summary>
	public string GetRankByCapturedCriminals(long capturedCriminals)
	{
		int rankIndex;
		for (rankIndex = 1; rankIndex < this.m_capturedCriminalRanges.Length && this.m_capturedCriminalRanges[rankIndex] <= capturedCriminals; rankIndex++)
		{
		}
		return this.m_capturedCriminalRangeRankKeys[rankIndex - 1];
	}

	/// <summary>
	/// Drives AnimationState.time by hand from RealTime.time scaled by m_timeMultiplier, clamped to
	/// the clip length. The loop still ends after the real-time duration, so at multiplier 10 the
	/// clip reaches its end in a tenth of that time and holds there. A destroyed state ends the
	/// coroutine early.
	/// </summary>
	private static IEnumerator PlayAnimationWithRealTimeEnum(Animation animation, AnimationState state)
	{
		float duration = state.length;
		animation.Play(state.name);
		float start = RealTime.time;
		while (RealTime.time < start + duration)
		{
			if (state == null)
			{
				yield break;
			}
			state.time = Mathf.Clamp((RealTime.time - start) * GameManager.m_timeMultiplier, 0f, duration);
			yield return null;
		}
		if (state != null)
		{
			state.time = duration;
		}
		yield break;
	}

	/// <summary>
	/// Same clock as the one-shot version, but restarts from 0 each time the real-time duration
	/// elapses. It runs until the state is gone or StopLoopAnimationWithRealTime stops it.
	/// </summary>
	private static IEnumerator PlayLoopAnimationWithRealTimeEnum(Animation animation, AnimationState state)
	{
		float duration = state.length;
		animation.Play(state.name);
		float start = RealTime.time;
		for (;;)
		{
			if (state == null)
			{
				break;
			}
			state.time = Mathf.Clamp((RealTime.time - start) * GameManager.m_timeMultiplier, 0f, duration);
			if (RealTime.time > start + duration)
			{
				state.time = 0f;
				start = RealTime.time;
			}
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Listeners get the new value through onTimeMultiplierUpdatedEvent; the animation coroutines
	/// pick it up on their next frame.
	/// </summary>
	public void MultiplyTime()
	{
		GameManager.m_timeMultiplier = 10f;
		if (this.onTimeMultiplierUpdatedEvent != null)
		{
			this.onTimeMultiplierUpdatedEvent(GameManager.m_timeMultiplier);
		}
	}

	public void ResetMultiplyTime()
	{
		GameManager.m_timeMultiplier = 1f;
		if (this.onTimeMultiplierUpdatedEvent != null)
		{
			this.onTimeMultiplierUpdatedEvent(GameManager.m_timeMultiplier);
		}
	}

	public float GetTimeMultiplier()
	{
		return GameManager.m_timeMultiplier;
	}

	public void PlayAnimationWithRealTime(Animation animation, AnimationState state)
	{
		base.StartCoroutine(GameManager.PlayAnimationWithRealTimeEnum(animation, state));
	}

	public void PlayLoopAnimationWithRealTime(Animation animation, AnimationState state)
	{
		// Only the latest looping coroutine is remembered, so starting a second loop leaves the
		// first one running without a handle to stop it.
		this.m_refLoopAnimation = base.StartCoroutine(GameManager.PlayLoopAnimationWithRealTimeEnum(animation, state));
	}

	public void StopLoopAnimationWithRealTime()
	{
		if (this.m_refLoopAnimation != null)
		{
			base.StopCoroutine(this.m_refLoopAnimation);
			this.m_refLoopAnimation = null;
		}
	}

	/// <summary>
	/// The handler is attached before the splash coroutine starts, so a finish event raised during
	/// the sequence is caught.
	/// </summary>
	public void StartSplashScreenSequence()
	{
		GameManager.ShowLoadingScreen(false);
		MonoSingleton<BootManager>.Instance.OnSplashFinished += new BootManager.SplashFinishedHandler(this.OnSplashFinished);
		base.StartCoroutine(MonoSingleton<BootManager>.Instance.ExecuteSplashScreenSequence());
	}

	private void OnSplashFinished()
	{
		// Unsubscribes first so the main menu is started once per splash sequence.
		MonoSingleton<BootManager>.Instance.OnSplashFinished -= new BootManager.SplashFinishedHandler(this.OnSplashFinished);
		this.StartMainMenu();
	}

	public void StartMainMenu()
	{
		base.StartCoroutine(this.LoadSceneWithIntermediate("MainMenu"));
	}

	/// <summary>
	/// Loads a lightweight "loading" scene first, so the previous scene's assets can be released by
	/// two UnloadUnusedAssets passes spread over frames. It then loads the target scene. The
	/// loading screen is shown for the whole transition through a paired show and hide.
	/// </summary>
	private IEnumerator LoadSceneWithIntermediate(string sceneName)
	{
		GameManager.ShowLoadingScreen(true);
		yield return this.LoadAsync("loading");
		Resources.UnloadUnusedAssets();
		yield return null;
		Resources.UnloadUnusedAssets();
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return this.LoadAsync(sceneName);
		GameManager.ShowLoadingScreen(false);
		yield break;
	}

	private AsyncOperation LoadAsync(string sceneName)
	{
		return SceneManager.LoadSceneAsync(sceneName);
	}

	public static void SetLoadingCanvas(GameObject canvas)
	{
		GameManager.m_loading = canvas;
	}

	/// <summary>
	/// Reference counted, so nested callers can each show and hide it; the canvas is active only
	/// while the count is positive.
	/// </summary>
	public static void ShowLoadingScreen(bool state)
	{
		if (state)
		{
			GameManager.m_showLoadingRefCount++;
		}
		else
		{
			GameManager.m_showLoadingRefCount--;
		}
		GameManager.m_loading.SetActive(GameManager.m_showLoadingRefCount > 0);
	}

	/// <summary>
	/// Stores the context before loading, since the loaded scene reads the selected patrol and
	/// mission config from it. This extra show raises the loading count beyond the pair inside
	/// LoadSceneWithIntermediate, so the loading screen stays up after the scene loads.
	/// </summary>
	public void StartDriveMission(Hashtable driveMissionContext)
	{
		GameManager.ShowLoadingScreen(true);
		this.m_driveMissionContext = driveMissionContext;
		CardSystem.Patrol patrol = this.m_driveMissionContext[EDriveMissionContextData.eSelectedPatrol] as CardSystem.Patrol;
		MonoSingleton<PlayerStatsManager>.Instance.OnPatrolSelected(patrol.GetName());
		int district = (int)this.m_driveMissionContext[EDriveMissionContextData.eCurrentDistrict];
		// The district's bootstrap scene name gets a platform suffix.
		string bootstrapName = MonoSingleton<PlayerStatsManager>.Instance.GetDistrictBootstrapName(district) + ".ANDROID";
		base.StartCoroutine(this.LoadSceneWithIntermediate(bootstrapName));
		// The coroutine yields on its first async load before any scene finishes, so this flag is
		// set before OnLevelWasLoaded can run.
		this.m_loadingMission = true;
	}

	public void RestartDriveMission()
	{
		this.StartDriveMission(this.m_driveMissionContext);
	}

	/// <summary>
	/// Also fires for the intermediate "loading" scene. When no SceneLayerLoadManager instance
	/// exists there, the flag stays set so the mission scene can still attach InitMission.
	/// </summary>
	private void OnLevelWasLoaded(int level)
	{
		if (!this.m_loadingMission)
		{
			return;
		}
		if (MonoSingleton<SceneLayerLoadManager>.Instance == null)
		{
			return;
		}
		MonoSingleton<SceneLayerLoadManager>.Instance.OnSceneFinishedLoadingEvent += new SceneLayerLoadManager.OnSceneFinishedLoadingHander(this.InitMission);
		this.m_loadingMission = false;
	}

	private void InitMission()
	{
		// Unsubscribes itself so a mission is initialised once per load, then builds the mission
		// handler and starts traffic with it.
		MonoSingleton<SceneLayerLoadManager>.Instance.OnSceneFinishedLoadingEvent -= new SceneLayerLoadManager.OnSceneFinishedLoadingHander(this.InitMission);
		MissionHandler missionHandler = this.GetCurrentMissionConfig().InstantiateMissionHandlerPrefab();
		MonoSingleton<TrafficManager>.Instance.StartTrafficSystemInit(missionHandler);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Falls back to district 0 when no mission has been started or the context has no district
	/// entry.
	/// </summary>
	public int GetCurrentDriveMissionDistrict()
	{
		if (this.m_driveMissionContext != null)
		{
			if (this.m_driveMissionContext[EDriveMissionContextData.eCurrentDistrict] != null)
			{
				return (int)this.m_driveMissionContext[EDriveMissionContextData.eCurrentDistrict];
			}
		}
		return 0;
	}

	public void TryDisplayTemeraryDrivingWarningPopup()
	{
		MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_temeraryDrivingPopupType);
	}

	public void TryDisplayRewardExplanationPopup()
	{
		MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_explainRewardPopupType);
	}

	/// <summary>
	/// Checks each power-up the selected patrol's vehicle supports. Only the four listed ids have
	/// explanation popups, each offered only when that power-up can currently be activated.
	/// </summary>
	public void TryDisplayPowerUpAvailablePopups()
	{
		int[] supportedPowerUps = this.GetSelectedPatrol().PatrolVehicleInstance.GetDefinition().m_supportedPowerUps;
		for (int i = 0; i < supportedPowerUps.Length; i++)
		{
			switch ((EEnhancerItemId)supportedPowerUps[i])
			{
			case EEnhancerItemId.PuInCallSpikeSticks:
				if (MonoSingleton<EnhancerItemStateManager>.Instance.CanBeActivated(EEnhancerItemId.PuInCallSpikeSticks))
				{
					MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_explainSpikesPUPopupType);
				}
				break;
			case EEnhancerItemId.PuInCallPITManeuver:
				if (MonoSingleton<EnhancerItemStateManager>.Instance.CanBeActivated(EEnhancerItemId.PuInCallPITManeuver))
				{
					MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_explainPitManeuverPUPopupType);
				}
				break;
			case EEnhancerItemId.PuPreHonorArmour:
				if (MonoSingleton<EnhancerItemStateManager>.Instance.CanBeActivated(EEnhancerItemId.PuPreHonorArmour))
				{
					MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_explainHonorArmorPUPopupType);
				}
				break;
			case EEnhancerItemId.PuPreCallGoldWatch:
				if (MonoSingleton<EnhancerItemStateManager>.Instance.CanBeActivated(EEnhancerItemId.PuPreCallGoldWatch))
				{
					MonoSingleton<PopupDisplayManager>.Instance.TryDisplayDialogPopup((int)this.m_explainGoldWatchPUPopupType);
				}
				break;
			}
		}
	}

	public DriveMissionConfig GetCurrentMissionConfig()
	{
		return (DriveMissionConfig)this.m_driveMissionContext[EDriveMissionContextData.eDriveMissionConfig];
	}

	public void SetTallyDescriptionText(string key)
	{
		this.m_driveMissionContext[EDriveMissionContextData.eTallyDescriptionText] = I2.Loc.ScriptLocalization.Get(key, false);
	}

	public string GetTallyDescriptionText()
	{
		return (string)this.m_driveMissionContext[EDriveMissionContextData.eTallyDescriptionText];
	}

	public CardSystem.Patrol GetSelectedPatrol()
	{
		return this.m_driveMissionContext[EDriveMissionContextData.eSelectedPatrol] as CardSystem.Patrol;
	}
}
