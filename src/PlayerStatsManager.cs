/*
 * Holds the player's persistent progression: rank, experience, currencies, per-district crime
 * stats and lock state, titles, redeemed codes, recent patrols and lifetime counters. Start takes
 * district data from GameManager, creates missing collections and subscribes to save loading,
 * mission end and criminal capture. During a mission the respect methods move a local balance.
 * UpdatePlayerStats then turns the mission reward plus that balance into experience through
 * AddExperience, which rolls ranks and unlocks districts, and saves. The Export-tagged tables are
 * read by a global mission index or by rank, and indices past a table's end reuse its last entry.
 */
using System;
using System.Collections.Generic;
using CardSystem;
using UnityEngine;

public class PlayerStatsManager : MonoSingleton<PlayerStatsManager>
{
    private delegate float QuadraticFormula(int x);

    [SaveData]
    private int m_rank = 1;
    [SaveData]
    private float m_experience;
    [SaveData]
    private float m_totalScore;
    [SaveData]
    private float m_metaPoints;
    [SaveData]
    private float[] m_currencyAmounts;
    [SaveData]
    private DailyRewardsTracker m_dailyRewardsTracker;
    [SaveData]
    private List<string> m_redeemedCodes;
    [SaveData]
    private PlayerStatsData m_playerStatsData;
    [SaveData]
    private List<string> m_lastPlayedPatrols;
    [SaveData]
    private List<string> m_carsInTheRiver;
    /// <summary>
    /// District definitions, replaced in Start by GameManager's defaults and not tagged SaveData.
    /// GetDistrictCount and the per-district lookups read this array.
    /// </summary>
    private District[] m_districts;

    /// <summary>
    /// Start replaces this with GameManager's defaults. OnSaveDataLoaded pads it with new entries
    /// when it is shorter than the district definitions.
    /// </summary>
    [SaveData]
    private DistrictStats[] m_districtStats;

    /// <summary>
    /// Slot of the last write in the last-played patrols ring. A value of -1 means nothing has been
    /// written yet, so the next write goes to slot 0.
    /// </summary>
    [SaveData]
    private int m_lastIdAdded = -1;
    [SaveData]
    private string m_lastTitle = string.Empty;
    [SaveData]
    private string m_title = string.Empty;

    [Export("ExpRequiredPerRank", 10)]
    private float[] m_expRequiredPerRank;
    [Export("GachaOfferPerRankUp", 99)]
    private string[] m_gachaOfferPerRankUp;
    [Export("ExpPerMissionT1", 10)]
    private float[] m_expPerMissionT1;
    [Export("ExpPerMissionT2", 10)]
    private float[] m_expPerMissionT2;
    [Export("ExpPerMissionT3", 10)]
    private float[] m_expPerMissionT3;
    [Export("ExpPerMissionT4", 10)]
    private float[] m_expPerMissionT4;
    [Export("CurrencypPerMission", 10)]
    private float[] m_currencyPerMission;
    [Export("RankRequiredPerMission", 10)]
    private int[] m_rankRequiredPerMission;
    [Export("CrimeRateBonusPerMission", 10)]
    private float[] m_crimeRateBonusPerMission;

    /// <summary>
    /// Respect balance for the current mission. UpdatePlayerStats reads it and then resets it to 0
    /// after every completed or failed mission.
    /// </summary>
    private float m_penaltyRespectLocal;
    /// <summary>
    /// Earned respect from the last settled mission, never below that mission's rank experience.
    /// </summary>
    private float m_totalRespectEarned;
    private float m_rankExperience;
    /// <summary>
    /// Last mission's balance, negated and floored at 0.
    /// </summary>
    private float m_penaltyRespectGlobal;
    private float m_currency;
    /// <summary>
    /// Rank before the last AddExperience call, or the rank SetRank passed in.
    /// </summary>
    private int m_lastRank;
    private float m_lastExp;
    /// <summary>
    /// Set when district id 1, 2 or 3 unlocks, and read by IsAnyUnlockFlagSet to drive the
    /// main-menu district notification.
    /// </summary>
    private bool m_justUnlockedDistrict2;
    private bool m_justUnlockedDistrict3;
    private bool m_justUnlockedDistrict4;
    private bool m_justCapturedCriminal;

    public List<string> RedeemedCodes
    {
        get
        {
            return this.m_redeemedCodes;
        }
    }

    public PlayerStatsData PlayerStatsData
    {
        get
        {
            return this.m_playerStatsData;
        }
    }

    public List<string> LastPlayedPatrols
    {
        get
        {
            return this.m_lastPlayedPatrols;
        }
    }

    public List<string> CarsInTheRiver
    {
        get
        {
            return this.m_carsInTheRiver;
        }
    }

    /// <summary>
    /// True after any AddExperience call that changed the rank, until a later call leaves it
    /// unchanged.
    /// </summary>
    public bool HasRankedUp
    {
        get
        {
            return this.m_rank != this.m_lastRank;
        }
    }

    /// <summary>
    /// UpdateTitle makes this false on the first title, because it copies that title into the last
    /// title.
    /// </summary>
    public bool HasObtainedNewTitle
    {
        get
        {
            return this.m_title != this.m_lastTitle;
        }
    }

    public string LastTitle
    {
        get
        {
            return this.m_lastTitle;
        }
    }

    public string Title
    {
        get
        {
            return this.m_title;
        }
    }

    public bool JustCapturedFlagForCriminal
    {
        get
        {
            return this.m_justCapturedCriminal;
        }
        set
        {
            this.m_justCapturedCriminal = value;
        }
    }

    private void Start()
    {
        this.m_districtStats = MonoSingleton<GameManager>.Instance.m_defaultDistrictStats;
        this.m_districts = MonoSingleton<GameManager>.Instance.m_defaultDistrictDefinition;
        this.m_dailyRewardsTracker = new DailyRewardsTracker();
        // OnSaveDataLoaded removes this handler itself, so it runs once per subscription.
        PersistentSingletonComponent<SaveDataManager>.InstanceLazy.OnSetupFinished += new SaveDataManager.SetupFinishedHandler(this.OnSaveDataLoaded);
        // Both outcomes settle the respect balance. Only a completed mission adds experience and
        // currency rewards.
        MissionHandler.OnMissionCompleted += (() => this.UpdatePlayerStats(true));
        MissionHandler.OnMissionFailed += (() => this.UpdatePlayerStats(false));
        // Only when no saved array exists: one slot per ECurrencyType value, with slot 0 starting
        // at 500.
        if (this.m_currencyAmounts == null)
        {
            this.m_currencyAmounts = new float[Enum.GetValues(typeof(ECurrencyType)).Length];
            this.m_currencyAmounts[0] = 500f;
        }
        if (this.m_carsInTheRiver == null)
        {
            this.m_carsInTheRiver = new List<string>();
        }
        if (this.m_redeemedCodes == null)
        {
            this.m_redeemedCodes = new List<string>();
        }
        // Each criminal capture recomputes the title from GameManager's capture count.
        MonoSingleton<GameManager>.Instance.onCriminalCapturedEvent += new GameManager.OnCriminalCaptured(this.UpdateTitle);
    }

    public int GetDistrictMissionCount(int district)
    {
        return this.m_districts[district].m_districtMissions;
    }

    public string GetDistrictBootstrapName(int district)
    {
        return this.m_districts[district].m_districtBootstrapName;
    }

    public string GetDistrictName(int district)
    {
        return this.m_districts[district].m_districtName;
    }

    public int GetDistrictCount()
    {
        return this.m_districts.Length;
    }

    public int GetPlayerRank()
    {
        return this.m_rank;
    }

    public int GetPlayerLastRank()
    {
        return this.m_lastRank;
    }

    public float GetPlayerExp()
    {
        return this.m_experience;
    }

    public float GetPlayerLastExp()
    {
        return this.m_lastExp;
    }

    /// <summary>
    /// Appends the rank to a fixed prefix, so rank 7 gives PH7.
    /// </summary>
    public string GetPlayerRankName(int rank)
    {
        return "PH" + rank;
    }

    public float GetMissionRankExperience()
    {
        return this.m_rankExperience;
    }

    public float GetRespectPenalty()
    {
        return this.m_penaltyRespectGlobal;
    }

    public float GetTotalRespectEarned()
    {
        return this.m_totalRespectEarned;
    }

    public float GetCurrencyEarned()
    {
        return this.m_currency;
    }

    public float GetCrimeRate(int district)
    {
        return this.m_districtStats[district].GetCrimeRate();
    }

    /// <summary>
    /// Ranks come from the per-mission table by global index. Missions past the table's end reuse
    /// its last entry.
    /// </summary>
    public int GetRequiredRank(int district, int missionIndex)
    {
        int globalMissionIndex = this.GetGlobalMissionIndex(district, missionIndex);
        if (globalMissionIndex < this.m_rankRequiredPerMission.Length)
        {
            return this.m_rankRequiredPerMission[globalMissionIndex];
        }
        return this.m_rankRequiredPerMission[this.m_rankRequiredPerMission.Length - 1];
    }

    /// <summary>
    /// Rank is 1-based, so rank 1 reads entry 0. Ranks past the table's end reuse its last entry.
    /// </summary>
    public float GetExpToNextRank(int rank)
    {
        if (rank - 1 < this.m_expRequiredPerRank.Length)
        {
            return this.m_expRequiredPerRank[rank - 1];
        }
        return this.m_expRequiredPerRank[this.m_expRequiredPerRank.Length - 1];
    }

    /// <summary>
    /// Rank 2 maps to entry 0, so callers must pass a rank of at least 2.
    /// </summary>
    public string GetGachaOfferIdForRankReached(int rankReached)
    {
        return this.m_gachaOfferPerRankUp[rankReached - 2];
    }

    /// <summary>
    /// Picks one of four tables by the current rank: up to 25, up to 50, up to 75, and above 75.
    /// Rank 30 reads T2. An index past the chosen table's end reuses its last entry.
    /// </summary>
    private float GetMissionExperience(int district, int missionIndex)
    {
        int globalMissionIndex = this.GetGlobalMissionIndex(district, missionIndex);
        float[] expArray = this.m_expPerMissionT1;
        if (this.m_rank <= 25)
        {
            expArray = this.m_expPerMissionT1;
        }
        else if (this.m_rank <= 50)
        {
            expArray = this.m_expPerMissionT2;
        }
        else if (this.m_rank <= 75)
        {
            expArray = this.m_expPerMissionT3;
        }
        else
        {
            expArray = this.m_expPerMissionT4;
        }
        if (globalMissionIndex < expArray.Length)
        {
            return expArray[globalMissionIndex];
        }
        return expArray[expArray.Length - 1];
    }

    private float GetMissionCurrency(int district, int missionIndex)
    {
        int globalMissionIndex = this.GetGlobalMissionIndex(district, missionIndex);
        if (globalMissionIndex < this.m_currencyPerMission.Length)
        {
            return this.m_currencyPerMission[globalMissionIndex];
        }
        return this.m_currencyPerMission[this.m_currencyPerMission.Length - 1];
    }

    public float GetCrimeRatePerMission(int district, int missionIndex)
    {
        int globalMissionIndex = this.GetGlobalMissionIndex(district, missionIndex);
        if (globalMissionIndex < this.m_crimeRateBonusPerMission.Length)
        {
            return this.m_crimeRateBonusPerMission[globalMissionIndex];
        }
        return this.m_crimeRateBonusPerMission[this.m_crimeRateBonusPerMission.Length - 1];
    }

    /// <summary>
    /// Mission indices are 1-based within a district, and the result is 0-based across all
    /// districts. With districts of 10 and 8 missions, district 2 mission 3 gives 10 + 8 + 3 - 1 =
    /// 20.
    /// </summary>
    public int GetGlobalMissionIndex(int district, int missionIndex)
    {
        int missionNumber = 0;
        for (int i = 0; i < district; i++)
        {
            missionNumber += this.m_districts[i].m_districtMissions;
        }
        missionNumber += missionIndex;
        return missionNumber - 1;
    }

    public int GetDistrictRankNeedesById(int districtId)
    {
        return this.m_districts[districtId].m_rankRequired;
    }

    public bool IsDistrictBlocked(int districtId)
    {
        return this.m_districtStats[districtId].IsBlocked();
    }

    /// <summary>
    /// Locking, or any change to district 0, stops after the state change. Unlocking district 1, 2
    /// or 3 adds one step to that district's achievement.
    /// </summary>
    public void SetBlockStatus(int districtId, bool newState)
    {
        this.m_districtStats[districtId].SetBlockedStatus(newState);
        if (newState)
        {
            return;
        }
        if (districtId == 0)
        {
            return;
        }
        if (districtId == 1)
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eUnlockSuburbs, 1f);
        }
        else if (districtId == 2)
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eUnlockIndustrial, 1f);
        }
        else if (districtId == 3)
        {
            MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eUnlockPort, 1f);
        }
    }

    public Sprite GetDistrcitSprite(int districtId)
    {
        return this.m_districts[districtId].m_imageDistrictMainMenu;
    }

    public DistrictStats GetDistrictStats(int district)
    {
        return this.m_districtStats[district];
    }

    public void AddPenaltyRespect(float respectPenalty)
    {
        // Uses the player's position as the popup spawn point.
        this.AddPenaltyRespect(respectPenalty, MissionHandler.s_playerTransform.position);
    }

    public void AddPenaltyRespect(float respectPenalty, Vector3 spawnPosition)
    {
        // Ignores amounts under 1 in magnitude and any change once the mission has finished. It
        // also ignores everything while PuPreCleanUpCrew is active.
        if (Mathf.Abs(respectPenalty) < 1f)
        {
            return;
        }
        if (MonoSingleton<MissionHandler>.Instance.FinishedMission)
        {
            return;
        }
        if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.PuPreCleanUpCrew))
        {
            return;
        }
        // Clamped so the balance never rises above 0.
        this.m_penaltyRespectLocal = Mathf.Clamp(this.m_penaltyRespectLocal + respectPenalty, float.NegativeInfinity, 0f);
        BonusConfig rewardConfigRespectLostWrecked;
        rewardConfigRespectLostWrecked = new BonusConfig();
        rewardConfigRespectLostWrecked.BonusPoints = respectPenalty;
        MonoSingleton<HUDManager>.Instance.ShowRespectLoss(rewardConfigRespectLostWrecked, spawnPosition);
        // The HUD label shows the raw balance.
        MonoSingleton<HUDManager>.Instance.UpdateRespectEarnedLabel(this.m_penaltyRespectLocal);
    }

    public void ReducePenaltyRespectOverPlayer(BonusConfig respectPenalty)
    {
        this.ReducePenaltyRespect(respectPenalty, MissionHandler.s_playerTransform.position);
    }

    public void ReducePenaltyRespect(BonusConfig respectPenalty, Vector3 position)
    {
        // Bonuses under 1 point in magnitude are dropped, with no popup.
        if (Mathf.Abs(respectPenalty.BonusPoints) < 1f)
        {
            return;
        }
        // Subtracting positive points pushes the balance below zero, which UpdatePlayerStats
        // counts as extra earned respect. Unlike AddPenaltyRespect, this path neither clamps nor
        // checks whether the mission has finished.
        this.m_penaltyRespectLocal -= respectPenalty.BonusPoints;
        MonoSingleton<HUDManager>.Instance.ShowRespectEarnedPopup(respectPenalty, position);
        MonoSingleton<HUDManager>.Instance.UpdateRespectEarnedLabel(this.m_penaltyRespectLocal);
    }

    public void ReducePenaltyRespect(Vector3 position, RespectTypeEarn type)
    {
        // Turns a respect type into its configured bonus, then applies it as above.
        BonusConfig bonusConfig = MonoSingleton<GameManager>.Instance.GetRespectBonusConfig(type);
        this.ReducePenaltyRespect(bonusConfig, position);
    }

    public bool IsAnyUnlockFlagSet(int exceptDistrictIndex = -1)
    {
        // Ids 1 to 3 skip their own flag, because flag n belongs to district id n - 1. Id 1
        // ignores the district-2 flag. Any other value checks all three flags.
        if (exceptDistrictIndex >= 1 && exceptDistrictIndex <= 3)
        {
            return (this.m_justUnlockedDistrict2 && exceptDistrictIndex != 1) || (this.m_justUnlockedDistrict3 && exceptDistrictIndex != 2) || (this.m_justUnlockedDistrict4 && exceptDistrictIndex != 3);
        }
        return this.m_justUnlockedDistrict2 || this.m_justUnlockedDistrict3 || this.m_justUnlockedDistrict4;
    }

    public void SetUnlockFlagForDistrict(int districtNumber, bool unlockFlag = true)
    {
        // Takes district numbers 2 to 4, which are ids 1 to 3. Other numbers change no flag.
        switch (districtNumber)
        {
        case 2:
            this.m_justUnlockedDistrict2 = unlockFlag;
            break;
        case 3:
            this.m_justUnlockedDistrict3 = unlockFlag;
            break;
        case 4:
            this.m_justUnlockedDistrict4 = unlockFlag;
            break;
        }
        // This method only turns the notification on, and only while a main menu exists.
        if (this.IsAnyUnlockFlagSet(-1) && MonoSingleton<MainMenuManager>.Instance != null)
        {
            MonoSingleton<MainMenuManager>.Instance.SetDistrictNotification(true);
        }
    }

    private void AddExperience(float valueToAdd, int forceLastRank = -1)
    {
        // A forceLastRank of 0 or more replaces the current rank as the last rank, which lets
        // SetRank report the rank it had before its manual change.
        this.m_lastRank = ((forceLastRank >= 0) ? forceLastRank : this.m_rank);
        this.m_lastExp = this.m_experience;
        this.m_experience += valueToAdd;
        // Negative gains lower experience but never the total score.
        if (valueToAdd > 0f)
        {
            this.m_totalScore += valueToAdd;
        }
        // Carries leftover experience across several ranks. Suppose rank 1 needs 100, rank 2 needs
        // 150 and rank 3 needs more than 50. Gaining 300 from 0 then ends at rank 3 with 50.
        while (this.m_experience >= this.GetExpToNextRank(this.m_rank))
        {
            this.m_experience -= this.GetExpToNextRank(this.m_rank);
            this.m_rank++;
        }
        // Each district unlocks only when this gain crosses its required rank. The checks run from
        // id 3 down to 1, and each one sets the matching 1-based notification flag.
        if (this.m_rank >= this.GetDistrictRankNeedesById(3) && this.m_lastRank < this.GetDistrictRankNeedesById(3))
        {
            this.SetBlockStatus(3, false);
            this.SetUnlockFlagForDistrict(4, true);
        }
        if (this.m_rank >= this.GetDistrictRankNeedesById(2) && this.m_lastRank < this.GetDistrictRankNeedesById(2))
        {
            this.SetBlockStatus(2, false);
            this.SetUnlockFlagForDistrict(3, true);
        }
        if (this.m_rank >= this.GetDistrictRankNeedesById(1) && this.m_lastRank < this.GetDistrictRankNeedesById(1))
        {
            this.SetBlockStatus(1, false);
            this.SetUnlockFlagForDistrict(2, true);
        }
        // Progress equals the number of ranks gained, which may be 0.
        MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eGetRank20, (float)(this.m_rank - this.m_lastRank));
        MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.eGetRank50, (float)(this.m_rank - this.m_lastRank));
        // Left out for SetRank's forced calls, which pass their old rank here.
        if (forceLastRank == -1)
        {
            MonoSingleton<SwrveEventsManager>.Instance.LevelUpEvent(this.m_lastRank, this.m_rank);
        }
    }

    public float GetCurrencyAmount(int currencyIdx = 0)
    {
        // An index past the array's end reads as 0 rather than failing.
        return (currencyIdx >= this.m_currencyAmounts.Length) ? 0f : this.m_currencyAmounts[currencyIdx];
    }

    public float GetCurrencyAmount(EShopItemCost currency)
    {
        return this.GetCurrencyAmount((int)currency);
    }

    public void AddCurrencyAmount(EShopItemCost currency, float increment)
    {
        this.AddCurrencyAmount((int)currency, increment);
    }

    public void AddCurrencyAmount(EResourceType resource, float increment)
    {
        this.AddCurrencyAmount((int)resource, increment);
    }

    public void AddCurrencyAmount(int currencyIdx, float increment)
    {
        this.m_currencyAmounts[currencyIdx] += increment;
        if (MonoSingleton<MainMenuManager>.Instance != null)
        {
            MonoSingleton<MainMenuManager>.Instance.RefreshCurrencyTexts();
        }
        // Gains at index 2 also count as collected stars, cut to an int, so 2.7 adds 2.
        if (currencyIdx == 2 && increment > 0f)
        {
            this.OnStarCollected((int)increment);
        }
    }

    public void AddCrimerate(int district, float variation)
    {
        this.m_districtStats[district].AddCrimeRate(variation);
        if (MonoSingleton<MainMenuManager>.Instance != null)
        {
            MonoSingleton<MainMenuManager>.Instance.RefreshCrimeRate();
        }
        // The zero event fires on every change that leaves the rate exactly 0, including repeated
        // ones.
        if (this.m_districtStats[district].GetCrimeRate() == 0f)
        {
            MonoSingleton<SwrveEventsManager>.Instance.CrimerateZeroEvent(district);
        }
    }

    private void UpdatePlayerStats(bool missionCompleted)
    {
        // Rewards are reset first, so a failed mission reports 0 experience and 0 currency.
        this.m_rankExperience = 0f;
        this.m_currency = 0f;
        if (missionCompleted)
        {
            DriveMissionConfig driveMissionConfig = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
            this.m_rankExperience = this.GetMissionExperience(driveMissionConfig.GetDistrict(), driveMissionConfig.m_missionIndex);
            this.m_currency = this.GetMissionCurrency(driveMissionConfig.GetDistrict(), driveMissionConfig.m_missionIndex);
            if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.BstBadgeOfHonor))
            {
                this.m_rankExperience *= 2f;
            }
            if (MonoSingleton<EnhancerItemStateManager>.Instance.IsActive(EEnhancerItemId.BstBankroll))
            {
                this.m_currency *= 2f;
            }
            // Currency goes to slot 0 after any doubling.
            this.AddCurrencyAmount(0, this.m_currency);
        }
        // Earned respect is rank experience minus the balance, floored at the rank experience.
        // Experience 100 with a balance of -30 gives 130 and a global value of 30. A positive
        // balance still gives 100.
        this.m_totalRespectEarned = Mathf.Clamp(this.m_rankExperience - this.m_penaltyRespectLocal, this.m_rankExperience, float.PositiveInfinity);
        this.m_penaltyRespectGlobal = Mathf.Clamp(-this.m_penaltyRespectLocal, 0f, float.PositiveInfinity);
        this.AddExperience(this.m_totalRespectEarned, -1);
        // Reset before saving, so the next mission starts from 0.
        this.m_penaltyRespectLocal = 0f;
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
    }

    private void OnSaveDataLoaded()
    {
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.OnSetupFinished -= new SaveDataManager.SetupFinishedHandler(this.OnSaveDataLoaded);
        this.SetMemoryForLastUsedPatrols();
        // A stats array at least as long as the definitions is kept as it is. A shorter one keeps
        // its entries and gains fresh DistrictStats for the rest.
        if (this.m_districtStats.Length >= this.m_districts.Length)
        {
            return;
        }
        DistrictStats[] array = new DistrictStats[this.m_districts.Length];
        Array.Copy(this.m_districtStats, array, this.m_districtStats.Length);
        for (int i = this.m_districtStats.Length; i < array.Length; i++)
        {
            array[i] = new DistrictStats();
        }
        this.m_districtStats = array;
    }

    private void SetMemoryForLastUsedPatrols()
    {
        if (this.m_lastPlayedPatrols == null)
        {
            // The list constructor with a size sets that Capacity, which OnPatrolSelected uses as
            // the ring size.
            this.m_lastPlayedPatrols = new List<string>(MonoSingleton<GameManager>.Instance.MemoryForFavoriteVehicles);
        }
        else
        {
            // A saved list longer than the memory size keeps only its first entries, then takes
            // the memory size as its Capacity.
            if (this.m_lastPlayedPatrols.Count > MonoSingleton<GameManager>.Instance.MemoryForFavoriteVehicles)
            {
                this.m_lastPlayedPatrols.RemoveRange(MonoSingleton<GameManager>.Instance.MemoryForFavoriteVehicles, this.m_lastPlayedPatrols.Count - MonoSingleton<GameManager>.Instance.MemoryForFavoriteVehicles);
            }
            this.m_lastPlayedPatrols.Capacity = MonoSingleton<GameManager>.Instance.MemoryForFavoriteVehicles;
        }
    }

    public void AddCarToRiverList(string car)
    {
        if (this.m_carsInTheRiver.Contains(car))
        {
            return;
        }
        // Each car counts toward the achievement only once.
        this.m_carsInTheRiver.Add(car);
        MonoSingleton<AchievementManager>.Instance.AddProgress(EAchievementType.e20CopsToTheRiver, 1f);
    }

    public void UpdateTitle()
    {
        this.m_lastTitle = this.m_title;
        this.m_title = MonoSingleton<GameManager>.Instance.GetRankByCapturedCriminals(MonoSingleton<GameManager>.Instance.CapturedCriminals);
        // On the first title the last title copies it, so HasObtainedNewTitle stays false.
        if (this.m_lastTitle.Equals(string.Empty))
        {
            this.m_lastTitle = this.m_title;
        }
    }

    public void OnMissionEnd(bool complete, DriveMissionConfig config)
    {
        Patrol patrol = MonoSingleton<GameManager>.Instance.GetSelectedPatrol();
        MonoSingleton<SwrveEventsManager>.Instance.BackToMenuEvent(config, patrol.GetDefinition() as PatrolCardDef, HUDManager.s_failRetryCounter);
        // Adds the mission's gameplay time and play count whatever the outcome. Only completed
        // missions add to the completed count.
        this.m_playerStatsData.m_drivingTime += MonoSingleton<MissionHandler>.Instance.GameplayTime;
        this.m_playerStatsData.m_playedMissions++;
        if (complete)
        {
            this.m_playerStatsData.m_completedMissions++;
            if (GameConstants.s_FTUEMissionsIDs.Contains(config.GetLocKeyBase()))
            {
                MonoSingleton<SwrveEventsManager>.Instance.IntroMissionsEvent();
            }
        }
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
    }

    public void OnDamageInflicted(int damage)
    {
        this.m_playerStatsData.m_totalDamageDone += damage;
    }

    public void OnStarCollected(int amount)
    {
        // Every call saves at once, including each star gain that arrives through
        // AddCurrencyAmount.
        this.m_playerStatsData.m_totalStarsCollected += amount;
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
    }

    public void OnVehicleWrecked()
    {
        this.m_playerStatsData.m_vehiclesWrecked++;
    }

    public void OnPatrolSelected(string id)
    {
        // Writes into a ring of Capacity slots. It adds until the list is full, then overwrites,
        // and wraps to slot 0 when the next slot would reach Capacity. With capacity 3, ids A, B
        // and C fill slots 0 to 2, then D replaces slot 0.
        if (this.m_lastIdAdded < 0 || this.m_lastIdAdded + 1 >= this.m_lastPlayedPatrols.Capacity)
        {
            this.m_lastIdAdded = 0;
            if (this.m_lastPlayedPatrols.Count == 0)
            {
                this.m_lastPlayedPatrols.Add(id);
            }
            else
            {
                this.m_lastPlayedPatrols[this.m_lastIdAdded] = id;
            }
        }
        else
        {
            this.m_lastIdAdded++;
            if (this.m_lastPlayedPatrols.Count < this.m_lastPlayedPatrols.Capacity)
            {
                this.m_lastPlayedPatrols.Add(id);
            }
            else
            {
                this.m_lastPlayedPatrols[this.m_lastIdAdded] = id;
            }
        }
        PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();
    }

    /// <summary>
    /// Parses the text with the current culture and applies it to the district chosen in the main
    /// menu.
    /// </summary>
    public void SetCrimerate(string value)
    {
        int currentDistrictID = MonoSingleton<MainMenuManager>.Instance.CurrentDistrictID;
        this.m_districtStats[currentDistrictID].SetCrimerate(float.Parse(value));
    }

    public void SetRank(string value)
    {
        int newRank = int.Parse(value);
        int lastRank = this.m_rank;
        // Rank is floored at 1. The 1-point call then passes the old rank, so unlocks and
        // achievements see the jump while the level-up event is left out.
        this.m_rank = Mathf.Clamp(newRank, 1, int.MaxValue);
        this.AddExperience(1f, lastRank);
    }

    public DailyRewardsTracker GetDailyRewardsTracker()
    {
        return this.m_dailyRewardsTracker;
    }
}
