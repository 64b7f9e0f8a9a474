/*
 * Turns game happenings (gacha rewards, currency and vehicle purchases, mission start, retry,
 * victory and exit, criminal captures, level-ups, achievements and FTUE steps) into named
 * analytics events with string-to-string payloads, sent through SwrveIntegration.SendCustomEvent.
 * Each public method builds a fresh Dictionary, reads the current rank, currency balance, session
 * counter and mission or vehicle data from other singletons, and sends one or more events. Often
 * it sends a specific event first, then adds fields to the same dictionary and sends an Overall
 * event. The one piece of mutable state is the powerup usage array, which ResetPowerupsCounters
 * must allocate before IncreasePowerupCounter or any mission event reads it.
 */
using System;
using System.Collections.Generic;
using CardSystem;
using UnityEngine;

/// <summary>
/// Singleton event builder. Payload values are always strings, so numbers, enums and booleans are
/// converted with ToString or mapped to fixed labels before they are added.
/// </summary>
public class SwrveEventsManager: MonoSingleton<SwrveEventsManager>
{
#region General
	/// <summary>
	/// The c_ constants are the payload keys. Dictionary.Add throws on a duplicate key, so a method
	/// must never add the same constant twice to one payload, including through FillMissionID or
	/// FillBasePayload.
	/// </summary>
	private const string c_rank = "rank";
	private const string c_newRank = "new_rank";
	private const string c_session = "session";
	private const string c_shieldsBalance = "cops_tokens_balance";
	private const string c_newShieldsBalance = "shields_new_balance";
	private const string c_shieldsBought = "shields_bought";
	private const string c_shieldsSpent = "shields_spent";
	private const string c_cashValue = "monetary_purchase";
	private const string c_gachaPackSKU = "gacha_pack_sku";
#endregion

#region Mission
	private const string c_mission = "mission";
	private const string c_missionType = "mission_type";
	private const string c_missionTime = "mission_time";
	private const string c_finishStatus = "finish_status";
	private const string c_district = "district";
	private const string c_retryTimes = "retry_times";
	private const string c_missionCompletedAmount = "mission_amt";
	private const string c_missionPlayedAmount = "mission_played_amt";
	private const string c_missionReward = "star_collected";
	private const string c_specialEnding = "special_ending";
	private const string c_missionBonus = "bonus_experience";
#endregion

#region Vehicle
	private const string c_vehicleName = "vehicle_name";
	private const string c_vehicleWeight = "vehicle_weight";
	private const string c_vehicleBulletproof = "vehicle_type_bulletproof";
	private const string c_vehicleSpecial = "vehicle_type_special";
	private const string c_vehicleUndercover = "vehicle_type_undercover";
	private const string c_vehicleRarity = "vehicle_rarity";
	private const string c_vehicleLevel = "vehicle_level";
	private const string c_vehicleAmount = "vehicle_card_amt";
	private const string c_purchasePlace = "purchase_place";
	private const string c_criminalName = "criminal_name";

	/// <summary>
	/// Members are sent by name through place.ToString(), so renaming a member changes the value
	/// reported in purchase_place.
	/// </summary>
	public enum EPurchasePlace: int
	{
		eFromMotorpool,
		eFromDailyOffer,
		eFromSpecialOffer,
		eFromStore,
		eFromMissionSelection,
		eFromGangCaptured,
		eFromRedeemCode,
		eFromMissionComplete,
		eFromMainMenu,
		eFromStar,
		eFromDailyDeals,
		eFromDailySpecial,
		Store,
		BedScreen,
	}
#endregion

#region Powerups
	private const string c_powerupID = "powerup_id";
	private const string c_powerupAmount = "powerup_amount";
	private const string c_powerupHelicopterUsed = "powerup_helicopter_used";
	private const string c_powerupCleanupCrewUsed = "powerup_cleaningCrew_used";
	private const string c_powerupTrafficHackUsed = "powerup_trafficControl_used";
	private const string c_powerupGoldWatchUsed = "powerup_amt_goldWatch";
	private const string c_powerupArmorUsed = "powerup_amt_honorArmor";
	private const string c_powerupSpikeUsed = "powerup_amt_spikeTrap";
	private const string c_powerupSuperPitUsed = "powerup_amt_pit";

	/// <summary>
	/// Stays null until ResetPowerupsCounters allocates it. Reading or incrementing it earlier
	/// throws.
	/// </summary>
	private int[] m_powerupsConsumed; //int of usages; Index of int is the powerup ID
#endregion

#region Achievements
#endregion

	/// <summary>
	/// Reports a gacha pack granted on mission completion, with the current rank, balance, pack ID
	/// and the mission's loc key.
	/// </summary>
	public void MissionCompleteGatchaEvent(GatchaOffer gatcha, DriveMissionConfig config)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());

		payload.Add(c_gachaPackSKU, gatcha.ID);
		FillMissionID(payload, config);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.mission_complete_gacha", payload);
	}

	/// <summary>
	/// Sends the daily login gacha event every time. When dayCount is 7 or more it sends the same
	/// payload again as the weekly event, and on the first reward it also sends an FTUE step with
	/// no payload.
	/// </summary>
	public void DailyLoginGatchaEvent(string gatchaID, int dayCount, bool firstReward)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());

		payload.Add(c_gachaPackSKU, gatchaID);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.gacha.daily_login_gacha", payload);

		// A dayCount of 7, 8 or 14 all trigger the weekly event, because the test is >= rather
		// than a multiple of seven.
		if (dayCount >= 7)
			MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.gacha.weekly_login_gacha", payload);

		if (firstReward)
			MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("FTUE.dailyReward_popup.step_010");
	}

	public void GanglistCompleteGatchaEvent(string gatchaID, int district)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());

		payload.Add(c_gachaPackSKU, gatchaID);
		// The district index is reported one-based, so district 0 is sent as "1".
		payload.Add(c_district, (district+1).ToString());

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.gacha.ganglist_complete_gacha", payload);
	}

	/// <summary>
	/// Like the other gacha events but carries no mission data, only rank, balance and the offer
	/// ID.
	/// </summary>
	public void StarCompleteGatchaEvent(string offerID)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_gachaPackSKU, offerID);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.gacha.star_complete_gacha", payload);
	}

	public void RankUpGatchaEvent(string gatchaID, DriveMissionConfig config)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		// The current rank is taken as the new rank and rank-1 as the previous one, so this must
		// be called after the rank has already been raised. For example, a current rank of 5 sends
		// new_rank "5" and rank "4".
		int rank = MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank();
		payload.Add(c_newRank, rank.ToString());
		payload.Add(c_rank, (rank-1).ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());

		payload.Add(c_gachaPackSKU, gatchaID);
		FillMissionID(payload, config);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.gacha.rank_complete_gacha", payload);
	}

	public void BuyCurrencyEvent(float prevBalance, GatchaOffer gachaOffer)
	{
		// Do not log anything if it's not an "approved" purchase
		PurchasableProduct product = MonoSingleton<StoreManager>.Instance.GetPurchasableProduct(gachaOffer.IapSKU);
		// GetPurchasablyProduct returning null means the SKU is not a store product, and then
		// nothing is sent.
		if (product == null)
			return;

		Dictionary<string, string> payload = new Dictionary<string, string>();
		int rank = MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank();
		// Shields bought is derived as current minus previous balance, so prevBalance must be read
		// before the purchase is credited. For example, prev 100 and current 600 gives
		// shields_bought "500".
		float currentBalance = MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount();
		// The price is formatted with the current culture's currency format ("C"), followed by a
		// space and the product's currency ID.
		string cash = product.price.ToString("C") + " " + product.currencyId;

		payload.Add(c_rank, rank.ToString());
		payload.Add(c_shieldsBought, (currentBalance-prevBalance).ToString());
		payload.Add(c_shieldsBalance, prevBalance.ToString());
		payload.Add(c_newShieldsBalance, currentBalance.ToString());
		payload.Add(c_cashValue, cash);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.hard_currency_buy", payload);
	}

	/// <summary>
	/// Forwards to the powerup gacha event. The card instance argument is not used.
	/// </summary>
	public void SkillObteinedByGachaEvent(GatchaOffer gatcha, SkillCard def, CardInstance instance)
	{
		PowerUpObtainedByGatchaEvent(gatcha, def);
	}

	/// <summary>
	/// Any non-null offer either stops the event (the FTUE intro prize ID) or forces place to
	/// eFromStore. As a result, with an offer the SKU is always "EMPTY" and purchase_place is
	/// "eFromStore", and the place argument only matters when gatcha is null.
	/// </summary>
	public void VehicleObtainedByGachaEvent(GatchaOffer gatcha, PatrolCardDef patrolDef, EPurchasePlace place)
	{
		if (gatcha != null)
		{
			if (gatcha.ID == "FTUEPrizeIntroMissionAverage")
				return;
			else
				place = EPurchasePlace.eFromStore;
		}

		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());

		if (place == EPurchasePlace.eFromStore || place == EPurchasePlace.eFromMotorpool)
			payload.Add(c_gachaPackSKU, "EMPTY"); //Fix for FTUE
		else
			payload.Add(c_gachaPackSKU, gatcha.ID);

		#region Add Mission/'From' IDs
		// A mission-complete place reports the current mission's loc key instead of a
		// purchase_place entry. Every other place is sent by enum name.
		if (place == EPurchasePlace.eFromMissionComplete)
		{
			DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
			FillMissionID(payload, config);
		}
		else
		{
			payload.Add(c_purchasePlace, place.ToString());
		}
		#endregion

		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_vehicleAmount, patrolDef.GetCurrentAmount().ToString());

		// The event name ends with the vehicle's type ID from GetVehicleTypeID, so a vehicle
		// missing from the card database gives a suffix of "-1".
		string eventName = "Economy.gacha_pack_prize.Vehicle" + GetVehicleTypeID(patrolDef);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);
	}

	/// <summary>
	/// Reports a powerup card won from a gacha pack. The event name uses the skill ID shifted to
	/// one-based.
	/// </summary>
	private void PowerUpObtainedByGatchaEvent(GatchaOffer gatcha, SkillCard skillDef)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());

		payload.Add(c_gachaPackSKU, gatcha.ID);

		payload.Add(c_powerupID, skillDef.GetSkillID().ToString());
		payload.Add(c_powerupAmount, skillDef.Amount.ToString());

		// The enum value plus one gives the suffix, so a skill whose ID value is 0 sends
		// "Economy.powerup_obtained_by_gacha_pack.Powerup1".
		int eventID = (int)(skillDef.GetSkillID())+1;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.powerup_obtained_by_gacha_pack.Powerup" + eventID, payload);
	}

	/// <summary>
	/// Reports a vehicle bought with hard currency. firstTime picks between the first-time and
	/// nth-time event names, and both end with the vehicle type ID.
	/// </summary>
	public void VehicleObtainedDirectlyEvent(bool firstTime, int currencySpent, PatrolCardDef patrolDef, EPurchasePlace place)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());

		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_shieldsSpent, currencySpent.ToString());
		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_purchasePlace, place.ToString());

		string eventName = firstTime ? "Economy.hard_currency_purchase_first_time.Vehicle" : "Economy.hard_currency_purchase_nth_time.Vehicle";
		eventName += GetVehicleTypeID(patrolDef);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);
	}

	/// <summary>
	/// Same shape as the vehicle purchase event, but for powerups. powerup_id carries the enum
	/// name, while the event name carries its value plus one.
	/// </summary>
	public void PowerupObtainedDirectlyEvent(EEnhancerItemId skillID, int amount, int currencySpent, EPurchasePlace place)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());

		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_shieldsSpent, currencySpent.ToString());
		payload.Add(c_powerupID, skillID.ToString());
		payload.Add(c_powerupAmount, amount.ToString());
		payload.Add(c_purchasePlace, place.ToString());

		int eventID = (int)(skillID)+1;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Economy.powerup_obtained_by_hard_currency.Powerup" + eventID, payload);
	}

	/// <summary>
	/// Reads the mission config from GameManager rather than taking it as an argument, so a current
	/// mission config must exist. The finish status comes from MissionHandler.
	/// </summary>
	public void RetryAfterFailedMissionEvent()
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		FillMissionID(payload, config);
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_missionType, config.GetMissionType().ToString());
		payload.Add(c_finishStatus, MonoSingleton<MissionHandler>.Instance.FinishStatus.ToString());

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_lose_retry", payload);
	}

	/// <summary>
	/// Identical payload to the retry event. Only the event name differs, so the two stay
	/// comparable.
	/// </summary>
	public void LeaveAfterFailedMissionEvent()
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		FillMissionID(payload, config);
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_missionType, config.GetMissionType().ToString());
		payload.Add(c_finishStatus, MonoSingleton<MissionHandler>.Instance.FinishStatus.ToString());

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_lose_leave", payload);
	}

	/// <summary>
	/// Sends two events from one dictionary. The per-mission event carries rank, vehicle and the
	/// three passive powerup counts, then mission ID and type are added for the Overall event.
	/// </summary>
	public void MissionStartEvent(DriveMissionConfig config, PatrolCardDef patrolDef)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_vehicleName, patrolDef.ID);

		// Uses the counts for the three passive powerups (helicopter, cleanup crew and traffic
		// hack), the same three that PassivePowerUpEvent reports.
		payload.Add(c_powerupHelicopterUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallHelicopter].ToString());
		payload.Add(c_powerupCleanupCrewUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCleanUpCrew].ToString());
		payload.Add(c_powerupTrafficHackUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallTrafficLightHack].ToString());

		string eventName = "Gameplay.Mission_start." + config.GetLocKeyBase();
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		// Mission fields are added only after the first send, so the per-mission event lacks them.
		// Adding them earlier would also make both events identical.
		FillMissionID(payload, config);
		payload.Add(c_missionType, config.GetMissionType().ToString());
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_start.Overall", payload);
	}

	/// <summary>
	/// Uses the four active powerup counts (gold watch, armour, spikes, PIT) and the gameplay time
	/// from MissionHandler. As in MissionStartEvent, mission ID and type are added only for the
	/// Overall event.
	/// </summary>
	public void MissionRetryEvent(DriveMissionConfig config, PatrolCardDef patrolDef)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_finishStatus, MonoSingleton<MissionHandler>.Instance.FinishStatus.ToString());
		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_powerupGoldWatchUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCallGoldWatch].ToString());
		payload.Add(c_powerupArmorUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreHonorArmour].ToString());
		payload.Add(c_powerupSpikeUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallSpikeSticks].ToString());
		payload.Add(c_powerupSuperPitUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallPITManeuver].ToString());
		payload.Add(c_missionTime, MonoSingleton<MissionHandler>.Instance.GameplayTime.ToString());

		// Unlike Mission_start and Mission_Victory, this name puts "Mission" before the loc key.
		string eventName = "Gameplay.Mission_retry.Mission" + config.GetLocKeyBase();
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		FillMissionID(payload, config);
		payload.Add(c_missionType, config.GetMissionType().ToString());
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_retry.Overall", payload);
	}

	/// <summary>
	/// Reports a win. The reward flag is sent as a fixed label, and the bonus field carries
	/// PlayerStatsManager.GetRespectPenalty.
	/// </summary>
	public void MissionVictory(DriveMissionConfig config, PatrolCardDef patrolDef, float retryCounter)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		// The boolean becomes one of two fixed strings, so the payload never holds true or false.
		string collectedReward = MonoSingleton<MissionHandler>.Instance.m_missionRewardCollected ? "Mission_Reward_Collected" : "Mission_Reward_Not_Collected";

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_powerupGoldWatchUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCallGoldWatch].ToString());
		payload.Add(c_powerupArmorUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreHonorArmour].ToString());
		payload.Add(c_powerupSpikeUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallSpikeSticks].ToString());
		payload.Add(c_powerupSuperPitUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallPITManeuver].ToString());
		payload.Add(c_missionTime, MonoSingleton<MissionHandler>.Instance.GameplayTime.ToString());
		payload.Add(c_missionReward, collectedReward);
		payload.Add(c_missionBonus, MonoSingleton<PlayerStatsManager>.Instance.GetRespectPenalty().ToString());
		payload.Add(c_specialEnding, MonoSingleton<MissionHandler>.Instance.m_surpriseEndingAmount.ToString());
		// retryCounter is a float, so its ToString output follows float formatting (for example
		// "2").
		payload.Add(c_retryTimes, retryCounter.ToString());

		string eventName = "Gameplay.Mission_Victory." + config.GetLocKeyBase();
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		FillMissionID(payload, config);
		payload.Add(c_missionType, config.GetMissionType().ToString());
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_victory.Overall", payload);
	}

	/// <summary>
	/// mission_type is already in the payload from the start here. The Overall event therefore adds
	/// only the mission ID, because adding the type again would throw.
	/// </summary>
	public void BackToMenuEvent(DriveMissionConfig config, PatrolCardDef patrolDef, float retryCounter)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_missionType, config.GetMissionType().ToString());
		payload.Add(c_finishStatus, MonoSingleton<MissionHandler>.Instance.FinishStatus.ToString());
		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_powerupGoldWatchUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCallGoldWatch].ToString());
		payload.Add(c_powerupArmorUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreHonorArmour].ToString());
		payload.Add(c_powerupSpikeUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallSpikeSticks].ToString());
		payload.Add(c_powerupSuperPitUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallPITManeuver].ToString());
		payload.Add(c_missionTime, MonoSingleton<MissionHandler>.Instance.GameplayTime.ToString());
		payload.Add(c_retryTimes, retryCounter.ToString());

		string eventName = "Gameplay.Mission_backtoMenu.Mission" + config.GetLocKeyBase();
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		FillMissionID(payload, config);
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Mission_backtoMenu.Overall", payload);
	}

	/// <summary>
	/// Sends an Overall capture event first, then reshapes the same dictionary for a per-district,
	/// per-criminal event. The vehicle comes from the roster's last selected patrol rather than an
	/// argument.
	/// </summary>
	public void CriminalCapturedEvent(DriveMissionConfig config, string prefabCriminalName, int criminalIndex, float retryCounter)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		// The definition is cast with as, so a definition that is not a PatrolCardDef gives null
		// here.
		PatrolCardDef patrolDef = PersistentSingletonComponent<RosterManager>.InstanceDirect.LastSelectedPatrol.GetDefinition() as PatrolCardDef;
		string collectedReward = MonoSingleton<MissionHandler>.Instance.m_missionRewardCollected ? "Mission_Reward_Collected" : "Mission_Reward_Not_Collected";

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		FillMissionID(payload, config);
		payload.Add(c_missionType, config.GetMissionType().ToString());
		payload.Add(c_vehicleName, patrolDef.ID);
		payload.Add(c_criminalName, prefabCriminalName);
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_powerupGoldWatchUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCallGoldWatch].ToString());
		payload.Add(c_powerupArmorUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreHonorArmour].ToString());
		payload.Add(c_powerupSpikeUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallSpikeSticks].ToString());
		payload.Add(c_powerupSuperPitUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallPITManeuver].ToString());
		payload.Add(c_missionTime, MonoSingleton<MissionHandler>.Instance.GameplayTime.ToString());
		payload.Add(c_retryTimes, retryCounter.ToString());

		string eventName = "Gameplay.Mission_Criminal_captured.Criminal.Overall";
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		//Generic
		payload.Remove(c_missionType);
		payload.Add(c_missionReward, collectedReward);
		// This event reports total respect earned as the bonus, while MissionVictory reports
		// GetRespectPenalty under the same key.
		payload.Add(c_missionBonus, MonoSingleton<PlayerStatsManager>.Instance.GetTotalRespectEarned().ToString());
		payload.Add(c_specialEnding, MonoSingleton<MissionHandler>.Instance.m_surpriseEndingAmount.ToString());

		int district = config.GetDistrict();
		int totalCriminalsInDistrcit = MonoSingleton<GameManager>.Instance.GetSuspectsByDistrict(district).Count;
		// The global criminal index is wrapped into the district's suspect count and then made
		// one-based. For example, index 7 with 5 suspects in district 2 gives 7 % 5 = 2 and the
		// name "...Criminal.D2CR3". The district here is written as GetDistrict returns it,
		// without the +1 used elsewhere.
		int currentDistrictCriminalIndex =  criminalIndex% totalCriminalsInDistrcit;
		string specificEventName = "Gameplay.Mission_Criminal_captured.Criminal.D" + config.GetDistrict() + "CR" + (currentDistrictCriminalIndex+1);
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(specificEventName, payload);
	}

	/// <summary>
	/// Sends a per-rank event named by newRank with the previous rank in the payload. It then swaps
	/// rank for new_rank and sends the Overall event, so the two events carry different rank keys.
	/// </summary>
	public void LevelUpEvent(int prevRank, int newRank)
	{
		string eventString = "Gameplay.Level_up.Rank" + newRank;
		Dictionary<string, string> payload = new Dictionary<string, string>();

		PatrolCardDef patrolDef = PersistentSingletonComponent<RosterManager>.InstanceDirect.LastSelectedPatrol.GetDefinition() as PatrolCardDef;
		DriveMissionConfig config = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
		PlayerStatsManager playerStats = MonoSingleton<PlayerStatsManager>.Instance;
		// Completed and played mission totals are read directly from the stats data fields.
		PlayerStatsData stats = playerStats.PlayerStatsData;

		payload.Add(c_rank, prevRank.ToString());
		payload.Add(c_session, GetSessionID());
		payload.Add(c_missionCompletedAmount, stats.m_completedMissions.ToString());
		payload.Add(c_missionPlayedAmount, stats.m_playedMissions.ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_vehicleName, patrolDef.ID);

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventString, payload);

		// The rank key is removed before new_rank is added, so the Overall payload carries only
		// the new rank.
		payload.Remove(c_rank);
		payload.Add(c_newRank, newRank.ToString());

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Level_up.Overall", payload);
	}

	/// <summary>
	/// Every achievement payload starts with rank, balance and session. Achievements earned during
	/// a mission also get the current mission ID and vehicle name.
	/// </summary>
	public void AchievementGrantedEvent(EAchievementType type)
	{
		string achievementName = string.Empty;
		Dictionary<string, string> payload = new Dictionary<string, string>();
		// Looked up for every type, although only the in-mission cases use it.
		PatrolCardDef patrolDef = PersistentSingletonComponent<RosterManager>.InstanceDirect.LastSelectedPatrol.GetDefinition() as PatrolCardDef;

		FillBasePayload(payload);

		// A type with no case here still sends, with nothing appended after
		// "Achievement.success.".
		switch (type)
		{
			case EAchievementType.eCompleteAllTutorials:
				achievementName = "Rookie";
				break;

			case EAchievementType.eGetRank20:
				achievementName = "Experienced";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eGetRank50:
				achievementName = "Veteran";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eDrive100MilesToTopSpeed:
				achievementName = "HeavyFoot";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eGet10DifferetsVehicles:
				achievementName = "Driver";
				break;

			case EAchievementType.eGet15DifferetsVehicles:
				achievementName = "Collectionist";
				break;

			case EAchievementType.eGetAll20DifferetsVehicles:
				achievementName = "MotorHead";
				break;

			case EAchievementType.eCaptureAGang:
				achievementName = "BehindBars";
				break;

			case EAchievementType.eCaptureSuspectWithSpecialEnding:
				achievementName = "LikeInTheMovies";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eCompleteMissionWithoutDamageToTheCity:
				achievementName = "Protector";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eDestroy15ObjectsOfTheCity1Mission:
				achievementName = "Rampage";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eOpen1StarPack:
				achievementName = "CityStar";
				break;

			case EAchievementType.eUnlockSuburbs:
				achievementName = "CrazyNeighbourhood";
				break;

			case EAchievementType.eUnlockIndustrial:
				achievementName = "HeavyMetal";
				break;

			case EAchievementType.eUnlockPort:
				achievementName = "OceanBreeze";
				break;

			case EAchievementType.eReach0CrimeRate1District:
				achievementName = "AbsolutePeace";
				break;

			case EAchievementType.e20CopsToTheRiver:
				achievementName = "Amphibious";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eUseSpikes30Times:
				achievementName = "ISaidStop";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eUsePIT30Times:
				achievementName = "ProfessionalSmasher";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eUseHonorArmor30Times:
				achievementName = "Unbreakable";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;

			case EAchievementType.eUseGoldWatch30Times:
				achievementName = "AlwaysOnTime";
				FillMissionID(payload, MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig());
				payload.Add(c_vehicleName, patrolDef.ID);
				break;
		}

		string eventName = "Achievement.success." + achievementName;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);
	}

	/// <summary>
	/// The per-vehicle event is named by the definition name and omits vehicle_name. The vehicle ID
	/// is added only for the Overall event.
	/// </summary>
	public void VehicleSelectionEvent(DriveMissionConfig config, PatrolCardDef patrolDef)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		FillMissionID(payload, config);
		payload.Add(c_missionType, config.GetMissionType().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_powerupHelicopterUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallHelicopter].ToString());
		payload.Add(c_powerupCleanupCrewUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuPreCleanUpCrew].ToString());
		payload.Add(c_powerupTrafficHackUsed, m_powerupsConsumed[(int)EEnhancerItemId.PuInCallTrafficLightHack].ToString());

		string eventName = "Gameplay.Vehicle_selected." + patrolDef.GetDefName();
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);

		payload.Add(c_vehicleName, patrolDef.ID);
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Vehicle_selected.Overall", payload);
	}

	/// <summary>
	/// Reports a district reaching zero crime rate, with the district sent one-based.
	/// </summary>
	public void CrimerateZeroEvent(int district)
	{
		Dictionary<string, string> payload = new Dictionary<string, string>();

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_district, (district+1).ToString());

		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.Crime_rate_zero", payload);
	}

	/// <summary>
	/// Describes an upgrade from the card being upgraded. The cost comes from its FusionPrice, the
	/// name from its fusion material, and the level from the fusion result's Evolution.
	/// </summary>
	public void VehicleUpgradeEvent(PatrolCardDef prevPatrolDef)
	{
		string eventString = "Economy.upgrade_Vehicle{0}.Level{1}";
		Dictionary<string, string> payload = new Dictionary<string, string>();
		PatrolCardDef patrolDefMaterial = prevPatrolDef.FusionMaterial as PatrolCardDef;
		PatrolCardDef patrolDefFusion = prevPatrolDef.FusionResult as PatrolCardDef;

		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_shieldsSpent, prevPatrolDef.FusionPrice.ToString());
		payload.Add(c_vehicleName, patrolDefMaterial.ID);
		payload.Add(c_session, GetSessionID());

		// For example, a material with type ID 3 fused into a result at Evolution 2 gives
		// "Economy.upgrade_Vehicle3.Level2".
		string eventName = string.Format(eventString, GetVehicleTypeID(patrolDefMaterial), patrolDefFusion.Evolution);
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);
	}

	/// <summary>
	/// Maps four FTUE main-menu groups to fixed step names and sends them with no payload. Any
	/// other group returns without sending.
	/// </summary>
	public void PopupGroupCompleted(MainMenuGroupType mainMenuType)
	{
		string eventName = string.Empty;

		switch(mainMenuType)
		{
			case MainMenuGroupType.FTUE_WelcomeGroup_001:
				eventName = "welcome_tally.step_001";
				break;
			case MainMenuGroupType.FTUE_CallsGroup_001:
				eventName = "takingCalls_tally.step_003";
				break;
			case MainMenuGroupType.FTUE_CrimerateGroup_001:
				eventName = "districtCrimeRate_popup.step_005";
				break;
			case MainMenuGroupType.FTUE_TooltipsGroup_001:
				eventName = "tooltips_tally.step_007";
				break;
			default:
				return;
		}

		string eventString = "FTUE." + eventName;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventString);
	}

	/// <summary>
	/// Finishing the reward dialog group sends the welcome step first, through the other overload,
	/// and then its own step. Other dialog groups send nothing.
	/// </summary>
	public void PopupGroupCompleted(DialogGroupType dialogType)
	{
		string eventName = string.Empty;

		switch(dialogType)
		{
			case DialogGroupType.FTUE_RewardGroup_001:
				eventName = "callComplete_tally.set_002";
				PopupGroupCompleted(MainMenuGroupType.FTUE_WelcomeGroup_001);
				break;
			default:
				return;
		}

		string eventString = "FTUE." + eventName;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventString);
	}

	/// <summary>
	/// Counts how many FTUE mission IDs are in the beaten set and reports progress only at counts 2
	/// to 5. For example, 3 beaten sends "FTUE.2of4CompleteIntroMissions_popup.step_006", while 0,
	/// 1 or more than 5 send nothing.
	/// </summary>
	public void IntroMissionsEvent()
	{
		string eventName = string.Empty;
		int count = 0;

		foreach(var id in GameConstants.s_FTUEMissionsIDs)
		{
			if(DriveMissionManager.s_missionsBeaten.Contains(id))
				count++;
		}

		switch(count)
		{
			case 2:
				eventName = "1of4CompleteIntroMissions_popup.step_004";
				break;
			case 3:
				eventName = "2of4CompleteIntroMissions_popup.step_006";
				break;
			case 4:
				eventName = "3of4CompleteIntroMissions_popup.step_008";
				break;
			case 5:
				eventName = "4of4CompleteIntroMissions_popup.step_009";
				break;
			default:
				return;
		}

		string eventString = "FTUE." + eventName;
		MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventString);
	}

	/// <summary>
	/// Allocates the usage array on the first call, one slot per EEnhancerItemId value, and zeroes
	/// it on every call. This must run before counting starts, and again before each mission if
	/// per-mission counts are wanted.
	/// </summary>
	public void ResetPowerupsCounters()
	{
		if (m_powerupsConsumed == null)
			m_powerupsConsumed = new int[Enum.GetValues(typeof (EEnhancerItemId)).Length];

		for (int i=0; i<m_powerupsConsumed.Length; i++)
			m_powerupsConsumed[i] = 0;
	}

	/// <summary>
	/// No bounds or null checks. Callers rely on ResetPowerupsCounters having run first.
	/// </summary>
	public void IncreasePowerupCounter(EEnhancerItemId powerupID)
	{
		m_powerupsConsumed[(int)powerupID]++;
	}

	/// <summary>
	/// Checks the three passive powerups in a fixed order. Each is reported only if it was used at
	/// least once since the last reset.
	/// </summary>
	public void PassivePowerUpEvent(DriveMissionConfig config)
	{
		SendPassivePUEvents(EEnhancerItemId.PuInCallHelicopter, config);
		SendPassivePUEvents(EEnhancerItemId.PuPreCleanUpCrew, config);
		SendPassivePUEvents(EEnhancerItemId.PuInCallTrafficLightHack, config);
	}

	private void SendPassivePUEvents(EEnhancerItemId item, DriveMissionConfig config)
	{
		int index = (int)item;
		// A count of zero skips both events for this powerup.
		if (m_powerupsConsumed[index] > 0)
		{
			Dictionary<string, string> payload = new Dictionary<string, string>();

			PatrolCardDef patrolDef = PersistentSingletonComponent<RosterManager>.InstanceDirect.LastSelectedPatrol.GetDefinition() as PatrolCardDef;

			payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
			FillMissionID(payload, config);
			payload.Add(c_missionType, config.GetMissionType().ToString());
			payload.Add(c_shieldsBalance, GetShieldsBalance());
			payload.Add(c_vehicleName, patrolDef.ID);
			payload.Add(c_vehicleLevel, patrolDef.Evolution.ToString());

			// Sends the Overall event first, then the per-powerup event named by the enum member
			// name, both with the same payload.
			MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent("Gameplay.PassivePowerUp_selected.Overall", payload);

			string eventName = "Gameplay.PassivePowerUp_selected." + item.ToString();
			MonoSingleton<SwrveIntegration>.Instance.SendCustomEvent(eventName, payload);
		}
	}

	/// <summary>
	/// The current currency amount as a string. It is read at call time, so events sent after a
	/// spend show the balance after that spend.
	/// </summary>
	private string GetShieldsBalance()
	{
		return MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount().ToString();
	}

	/// <summary>
	/// The session counter from GameManager, used as the session value.
	/// </summary>
	private string GetSessionID()
	{
		return MonoSingleton<GameManager>.Instance.SessionCounter.ToString();
	}

	/// <summary>
	/// Adds rank, shield balance and session. Callers must not add any of these keys again
	/// afterwards.
	/// </summary>
	private void FillBasePayload(Dictionary<string, string> payload)
	{
		payload.Add(c_rank, MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank().ToString());
		payload.Add(c_shieldsBalance, GetShieldsBalance());
		payload.Add(c_session, GetSessionID());
	}

	/// <summary>
	/// The mission is identified by its loc key base, the same string used in many event names.
	/// </summary>
	private void FillMissionID(Dictionary<string, string> payload, DriveMissionConfig config)
	{
		payload.Add(c_mission, config.GetLocKeyBase());
	}

	/// <summary>
	/// Adds weight and three yes/no vehicle type labels. Each flag is sent as a fixed "X" or
	/// "Not_X" string.
	/// </summary>
	private void FillVehicleTypes(Dictionary<string, string> payload, VehicleDef vehicleDef)
	{
		payload.Add(c_vehicleWeight, vehicleDef.GetWeight().ToString());

		string vehicleType = vehicleDef.IsOfType(EVehicleType.eBulletproof) ? "Bulletproof" : "Not_Bulletproof";
		payload.Add(c_vehicleBulletproof, vehicleType);

		vehicleType = vehicleDef.IsOfType(EVehicleType.eSpecial) ? "Special" : "Not_Special";
		payload.Add(c_vehicleSpecial, vehicleType);

		vehicleType = vehicleDef.IsOfType(EVehicleType.eUndercover) ? "Undercover" : "Not_Undercover";
		payload.Add(c_vehicleUndercover, vehicleType);
	}

	/// <summary>
	/// Walks the patrol definitions in database order, starting at 1 and adding one for each
	/// Evolution 1 definition passed before the match. For example, with X, Y and Z all at
	/// Evolution 1, Z returns 3, and a definition that is not found returns -1.
	/// </summary>
	private int GetVehicleTypeID(PatrolCardDef patrolDef)
	{
		int id = 1;

		foreach (PatrolCardDef def in MonoSingleton<CardDatabase>.Instance.GetPatrolCardDefs())
		{
			if (def.ID == patrolDef.ID)
				return id;
			else if (def.Evolution == 1)
				id++;
		}

		return -1;
	}
	
}
