/*
 * Connects seven store power-up buttons to purchase methods and routes each purchase through
 * StoreManager. Refresh gives each button a product key and the method to call. Each Buy method
 * calls TryToPurchase with that key, its localized name, a callback and the matching enhancer item
 * ID.
 */
using UnityEngine;
using ScriptLocalization = I2.Loc.ScriptLocalization;

public class PowerUpBuyPageContributor : AbstractBuyPageContributor
{
    [SerializeField]
    PowerupBuyButton m_helicopter;
    [SerializeField]
    PowerupBuyButton m_traffic;
    [SerializeField]
    PowerupBuyButton m_cleanUpCrew;
    [SerializeField]
    PowerupBuyButton m_pitManeuver;
    [SerializeField]
    PowerupBuyButton m_spikes;
    [SerializeField]
    PowerupBuyButton m_honorArmor;
    [SerializeField]
    PowerupBuyButton m_goldWatch;

    /// <summary>
    /// Sets the buttons up again on every store refresh.
    /// </summary>
    public override void OnRefresh()
    {
        base.OnRefresh();
        Refresh();
    }

    /// <summary>
    /// Each string here reappears in the matching Buy method as the product key, the localization
    /// key and the Buy tag, so changing one means changing all of them.
    /// </summary>
    void Refresh()
    {
        m_helicopter.Setup("PPU_Helicopter", BuyHelicopter);
        m_traffic.Setup("PPU_TrafficLight", BuyTrafficLightHack);
        m_cleanUpCrew.Setup("PPU_Cleanup", BuyCleanupCrew);
        m_pitManeuver.Setup("APU_PIT", BuyPITManeuver);
        m_spikes.Setup("APU_Spike", BuySpikeSticks);
        m_honorArmor.Setup("APU_HonorArmor", BuyHonourArmor);
        m_goldWatch.Setup("APU_GoldWatch", BuyGoldWatch);
    }

    public void BuyHelicopter()
    {
        // The callback adds one helicopter to EnhancerItemStock, flagged as bought from the store.
        MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_Helicopter", 0, ScriptLocalization.Get("PPU_Helicopter"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallHelicopter, "PPU_Helicopter", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuInCallHelicopter);
    }

    /// <summary>
    /// Same pattern; grants one traffic light hack.
    /// </summary>
    public void BuyTrafficLightHack()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_TrafficLight", 0, ScriptLocalization.Get("PPU_TrafficLight"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallTrafficLightHack, "PPU_TrafficLight", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuInCallTrafficLightHack);
    }

    /// <summary>
    /// Same pattern; grants one clean-up crew.
    /// </summary>
    public void BuyCleanupCrew()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("PPU_Cleanup", 0, ScriptLocalization.Get("PPU_Cleanup"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuPreCleanUpCrew, "PPU_Cleanup", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuPreCleanUpCrew);
    }

    /// <summary>
    /// Same pattern; grants one PIT maneuver.
    /// </summary>
    public void BuyPITManeuver()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("APU_PIT", 0, ScriptLocalization.Get("APU_PIT"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallPITManeuver, "APU_PIT", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuInCallPITManeuver);
    }

    /// <summary>
    /// Same pattern; grants one set of spike sticks.
    /// </summary>
    public void BuySpikeSticks()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("APU_Spike", 0, ScriptLocalization.Get("APU_Spike"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuInCallSpikeSticks, "APU_Spike", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuInCallSpikeSticks);
    }

    /// <summary>
    /// Same pattern; grants one honor armor under the key APU_HonorArmor.
    /// </summary>
    public void BuyHonourArmor()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("APU_HonorArmor", 0, ScriptLocalization.Get("APU_HonorArmor"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuPreHonorArmour, "APU_HonorArmor", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuPreHonorArmour);
    }

    /// <summary>
    /// Same pattern; grants one gold watch.
    /// </summary>
    public void BuyGoldWatch()
    {
        MonoSingleton<StoreManager>.Instance.TryToPurchase("APU_GoldWatch", 0, ScriptLocalization.Get("APU_GoldWatch"), () =>
        {
            MonoSingleton<EnhancerItemStock>.Instance.Buy(EEnhancerItemId.PuPreCallGoldWatch, "APU_GoldWatch", amount: 1, fromStore: true);
        },
        EEnhancerItemId.PuPreCallGoldWatch);
    }
}
