/*
 * One configurable tutorial condition, made of a type, a string value and a negate flag and
 * evaluated against live game state. DoEval switches on the type and parses the value as a number,
 * an enum name or a mission ID as each case needs. Eval then flips the result with XOR when negate
 * is set. The context string is used only by the page-visit case.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FTUECondition
{
  [SerializeField] private EFTUEConditionType m_conditionType;
  [SerializeField] private string m_conditionValue = null;
  [SerializeField] private bool m_negate = false;

  private bool DoEval(string context)
  {
    // Any exception, such as a failed parse, makes the raw result false; when m_negate is set,
    // Eval then returns true.
    try
    {
      switch (m_conditionType)
      {
        case EFTUEConditionType.callCompleted: return DriveMissionManager.s_missionsBeaten.Contains(m_conditionValue);
        case EFTUEConditionType.cleanUpCrewPowerUpStockIsAvailable: return ((int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuPreCleanUpCrew)) > 0;
        case EFTUEConditionType.existsUpgradablePatrol: return PersistentSingletonComponent<RosterManager>.InstanceDirect.ExistsUpgradablePatrol();
        case EFTUEConditionType.helicopterPowerUpStockIsAvailable: return ((int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallHelicopter)) > 0;
        // This is an exact match, not a minimum: the value "2" is true only when the visit count
        // for the page named by context is 2.
        case EFTUEConditionType.menuPageVisitedTimes: return uint.Parse(m_conditionValue) == PersistentSingletonComponent<MenuPageCountTracker>.InstanceDirect.GetVisitCount(context);
        case EFTUEConditionType.menuPopupGroupIsCompleted: return MonoSingleton<MainMenuPopupManager>.Instance.GetPopupGroupState((int)Enum.Parse(typeof(MainMenuGroupType), m_conditionValue));
        case EFTUEConditionType.rankReached: return int.Parse(m_conditionValue) <= MonoSingleton<PlayerStatsManager>.Instance.GetPlayerRank();
        case EFTUEConditionType.secondPowerUpIsAvailable:
          List<CardSystem.Patrol> list = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols();
          // Uses the last patrol in the roster list and needs its vehicle to support more than one
          // power-up.
          if (list.Count == 0)  return false;

          CardSystem.Patrol patrol = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols()[PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols().Count - 1];
          return 1 < patrol.PatrolVehicleInstance.GetDefinition().m_supportedPowerUps.Length;
        case EFTUEConditionType.softCurrency: return float.Parse(m_conditionValue) <= MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount(EShopItemCost.eCurrency);
        case EFTUEConditionType.trafficHackPowerUpStockIsAvailable: return ((int)MonoSingleton<EnhancerItemStock>.Instance.GetAmount(EEnhancerItemId.PuInCallTrafficLightHack)) > 0;
        case EFTUEConditionType.vehicleIsRecommended:
          DriveMissionConfig driveMissionConfig = (DriveMissionConfig)MonoSingleton<DriveMissionManager>.Instance.DriveMissionContext[EDriveMissionContextData.eDriveMissionConfig];
          // The value omits the enum's "e" prefix, which is added here before parsing.
          CardSystem.EVehicleType vehicleType = (CardSystem.EVehicleType)(int)Enum.Parse(typeof(CardSystem.EVehicleType), "e" + m_conditionValue);
          return driveMissionConfig != null && driveMissionConfig.IsVehicleTypeRecommended(vehicleType);
        case EFTUEConditionType.starsCollected:  return int.Parse(m_conditionValue) <= MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount(EShopItemCost.e3BitStar);
      }
    }
    catch
    {
      return false;
    }

    // Condition types with no case here fall through and count as met.
    return true;
  }

  public bool Eval(string context)
  {
    // With negate false DoEval is returned as is; with negate true it is inverted.
    return (m_negate == true) ^ DoEval(context);   // exclusive-or
  }
}
