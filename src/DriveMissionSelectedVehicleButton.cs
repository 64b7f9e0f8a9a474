/*
 * Fills a vehicle summary card for one patrol: evolution level, name, rarity frame, portrait, type
 * badges, stat bars and counters for the power-ups the vehicle supports. SetPatrol is the entry
 * point, and it switches off every toggled element before turning on the ones that apply. This
 * lets the same button be refilled for another patrol without leftovers from the previous one.
 */
using UnityEngine;
using UnityEngine.UI;

using CardSystem;


public class DriveMissionSelectedVehicleButton : MonoBehaviour
{
    public bool PageActive { get; set; }

    [SerializeField]
    private Text m_evoLevel;

    [SerializeField]
    private Text m_name;

    [SerializeField]
    private Text m_repairingTime;

    [SerializeField]
    private Image m_vehiclePortrait;

    [Tooltip("Bronze, Silver, Gold")]
    [SerializeField]
    private GameObject[] m_rarityFrame;

    [SerializeField]
    private GameObject m_undercoverVehicleType;

    [SerializeField]
    private GameObject m_bulletproofVehicleType;

    [SerializeField]
    private GameObject m_specialVehicleType;

    [SerializeField]
    private Image m_speedBarImage;

    [SerializeField]
    private Image m_weightBarImage;

    [SerializeField]
    private Image m_healthBarImage;

    /// <summary>
    /// UpdateActivePowerups relies on this order, writing to indexes 0 to 3 for the four power-up
    /// ids it recognises.
    /// </summary>
    [Tooltip("Order is: Watch, Pit, Shield, Spike")]
    [SerializeField]
    private GameObject[] m_activeIcons;

    public void SetPatrol(Patrol p)
    {
        // The badges are reset first and then checked independently, so a vehicle of several types
        // shows several badges.
        m_bulletproofVehicleType.SetActive(false);
        m_undercoverVehicleType.SetActive(false);
        m_specialVehicleType.SetActive(false);
        PatrolCardDef data = p.GetDefinition() as PatrolCardDef;

        m_evoLevel.text = data.Evolution.ToString();
        m_name.text = data.PatrolVehicle.GetName();

        foreach (var frame in m_rarityFrame)
        {
            frame.SetActive(false);
        }
        // Rarity is treated as 1-based. For example, rarity 1 enables frame 0 (bronze) and rarity
        // 3 enables frame 2 (gold). A value outside 1 to the array length throws an index
        // exception.
        m_rarityFrame[data.Rarity - 1].SetActive(true);

        m_vehiclePortrait.sprite = Resources.Load<Sprite>(data.PatrolVehicle.GetBigPortraitPath());

        if (p.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eBulletproof))
        {
            m_bulletproofVehicleType.SetActive(true);
        }
        if (p.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eUndercover))
        {
            m_undercoverVehicleType.SetActive(true);
        }
        if (p.PatrolVehicleInstance.GetDefinition().IsOfType(EVehicleType.eSpecial))
        {
            m_specialVehicleType.SetActive(true);
        }

        // Each bar receives the card database's minimum and maximum for its stat together with
        // this vehicle's value, so bars for different vehicles share one scale.
        Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarSpeed(), MonoSingleton<CardDatabase>.Instance.GetMaxCarSpeed(), data.PatrolVehicle.GetStat(EVehicleStat.eTopSpeed), m_speedBarImage);
        Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarWeight(), MonoSingleton<CardDatabase>.Instance.GetMaxCarWeight(), data.PatrolVehicle.GetStat(EVehicleStat.eMass), m_weightBarImage);
        Utilities.UpdateSpeedWeight(MonoSingleton<CardDatabase>.Instance.GetMinCarHealth(), MonoSingleton<CardDatabase>.Instance.GetMaxCarHealth(), data.PatrolVehicle.GetStat(EVehicleStat.eHealth), m_healthBarImage);

        UpdateActivePowerups(p.PatrolVehicleInstance.GetDefinition());
    }

    private void UpdateActivePowerups(VehicleDef vehicleDef)
    {
        // All icons are hidden first so that power-ups the vehicle does not support stay off.
        for (int i = 0; i < m_activeIcons.Length; i++)
        {
            m_activeIcons[i].SetActive(false);
        }

        // The supported power-ups are stored as ints and cast to the enum. Ids other than the four
        // handled below fall to the default case and show nothing.
        foreach (int powerup in vehicleDef.m_supportedPowerUps)
        {
            EEnhancerItemId puId = (EEnhancerItemId)powerup;
            switch (puId)
            {
                case EEnhancerItemId.PuPreCallGoldWatch:
                    m_activeIcons[0].SetActive(true);
                    // The counter text is reached by the child path Counter/Label under the icon.
                    // It shows how many of this power-up the player holds in stock, not anything
                    // about the vehicle.
                    m_activeIcons[0].transform.FindChild("Counter").FindChild("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(puId).ToString();
                    break;

                case EEnhancerItemId.PuInCallPITManeuver:
                    m_activeIcons[1].SetActive(true);
                    m_activeIcons[1].transform.FindChild("Counter").FindChild("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(puId).ToString();
                    break;

                case EEnhancerItemId.PuPreHonorArmour:
                    m_activeIcons[2].SetActive(true);
                    m_activeIcons[2].transform.FindChild("Counter").FindChild("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(puId).ToString();
                    break;

                case EEnhancerItemId.PuInCallSpikeSticks:
                    m_activeIcons[3].SetActive(true);
                    m_activeIcons[3].transform.FindChild("Counter").FindChild("Label").GetComponent<Text>().text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(puId).ToString();
                    break;

                default:
                    break;
            }
        }
    }
}
