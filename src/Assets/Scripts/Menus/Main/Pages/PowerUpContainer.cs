/*
 * Shows one enhancer item slot: a single icon chosen by item ID and the amount held in
 * EnhancerItemStock. Init must run first to set the item. RefreshItemCount can be called again
 * later to update only the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerUpContainer : MonoBehaviour
{
    [SerializeField]
    private Text m_countLabel = null;

    [SerializeField]
    private GameObject m_helicopter = null;
    [SerializeField]
    private GameObject m_traffic = null;
    [SerializeField]
    private GameObject m_cleanUp = null;
    [SerializeField]
    private GameObject m_Armor = null;
    [SerializeField]
    private GameObject m_pit = null;
    [SerializeField]
    private GameObject m_spikes = null; 
    [SerializeField]
    private GameObject m_goldWatch = null; 

    private EEnhancerItemId m_currentItem;

    public void Init(EEnhancerItemId item)
    {
        // Stored first, because SetItemImage and RefreshItemCount both read it.
        m_currentItem = item;
        SetItemImage();

        RefreshItemCount();
    }

    public void RefreshItemCount()
    {
        // Reads the stock anew on every call, so calling it after a purchase shows the new amount.
        m_countLabel.text = MonoSingleton<EnhancerItemStock>.Instance.GetAmount(m_currentItem).ToString();
    }

    void SetItemImage()
    {
        // All seven icons are hidden before one is shown, so a reused slot never shows two; an ID
        // with no case leaves every icon hidden.
        m_helicopter.SetActive(false);
        m_traffic.SetActive(false);
        m_cleanUp.SetActive(false);
        m_Armor.SetActive(false);
        m_pit.SetActive(false);
        m_spikes.SetActive(false);
        m_goldWatch.SetActive(false);

        switch (m_currentItem)
        {
            case EEnhancerItemId.PuInCallSpikeSticks:
                m_spikes.SetActive(true);
                break;

            case EEnhancerItemId.PuInCallHelicopter:
                m_helicopter.SetActive(true);
                break;

            case EEnhancerItemId.PuInCallPITManeuver:
                m_pit.SetActive(true);
                break;

            case EEnhancerItemId.PuInCallTrafficLightHack:
                m_traffic.SetActive(true);
                break;

            case EEnhancerItemId.PuPreHonorArmour:
                m_Armor.SetActive(true);
                break;

            case EEnhancerItemId.PuPreCleanUpCrew:
                m_cleanUp.SetActive(true);
                break;
            case EEnhancerItemId.PuPreCallGoldWatch:
                m_goldWatch.SetActive(true);
                break;
            default:
                break;
        }
    }
}
