/*
 * Drives a gang reward widget: a title taken from a gacha offer, a count label with a fill bar,
 * and a button shown in one of three states: active, not yet available or collected.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardCriminal : MonoBehaviour
{
    [SerializeField] private Text m_GatchaOfferName;
    [SerializeField] private Text m_counterLabel;
    [SerializeField] private Image m_counterBar;
    [SerializeField] private Button m_rewardButton;
    [SerializeField] private GameObject m_rewardActive;
    [SerializeField] private GameObject m_rewardNotActive;
    [SerializeField] private GameObject m_rewardCollected;

    public void ActivateButton(Action ClaimReward)
    {
        m_rewardActive.SetActive(true);
        m_rewardNotActive.SetActive(false);
        m_rewardCollected.SetActive(false);
        // Old listeners are cleared first, so a reused widget fires only the latest claim
        // callback.
        m_rewardButton.onClick.RemoveAllListeners();
        m_rewardButton.onClick.AddListener(() =>
        {
            ClaimReward();
        });
        m_rewardButton.interactable = true;
    }

    public void DeactivateButton(bool prizeClaimed)
    {
        // Turns off the active state and shows collected or not-yet-available according to
        // prizeClaimed.
        m_rewardActive.SetActive(false);
        m_rewardButton.interactable = false;
        if (prizeClaimed)
        {
            m_rewardCollected.SetActive(true);
        }
        else
        {
            m_rewardNotActive.SetActive(true);
        }
    }

    public void SetTextButton(string gatchaOfferId)
    {
        CardSystem.GatchaOffer currentOffer = CardSystem.CardDatabase.Instance.GetGatchaOfferByID(gatchaOfferId);

        m_GatchaOfferName.text = currentOffer.GetTitle();
    }

    public void UpdateProgressBar(int current, int total, float ratio)
    {
        // Label and fill ratio are passed separately, so the caller keeps them consistent.
        m_counterLabel.text = current + "/" + total;
        m_counterBar.fillAmount = ratio;
    }
}
