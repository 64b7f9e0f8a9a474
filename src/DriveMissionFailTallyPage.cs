/*
 * Mission failure screen that offers a paid retry. On entry it prices the retry from HUDManager's
 * static base price, multiplier and retry counter, enables the button only if the player has that
 * much currency, and shows the mission's crime-rate bonus. Retry spends the price, raises the
 * shared counter so the next failure costs more, and restarts the mission through HUDManager.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DriveMissionFailTallyPage : AbstractMenuPage
{
  [SerializeField] private Button m_retryButton = null;
  [SerializeField] private Text m_crimeRateAtStakeText = null;
  [SerializeField] private Text m_crimeRateAtButtonText = null;

  private float m_retryPrice = 0.0f;

  public override void OnEnter()
  {
    base.OnEnter();

    Text retryPriceText = m_retryButton.GetComponentInChildren<Text>();

    DriveMissionConfig mission = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();
    // The price grows geometrically with retries: base 10 and multiplier 2 give 80 at counter 3;
    // at counter 4 they give 160, which is floored and then capped to 100 below.
    m_retryPrice = HUDManager.s_failRetryPrice * Mathf.Pow(HUDManager.s_failRetryMultiplier, HUDManager.s_failRetryCounter);
    m_retryPrice = Mathf.Floor(m_retryPrice);
    if (m_retryPrice > 100f)
      m_retryPrice = 100f;

    retryPriceText.text = m_retryPrice.ToString();

    // Clearing first keeps repeated entries from stacking several Retry handlers on one click.
    m_retryButton.onClick.RemoveAllListeners();
    if (MonoSingleton<PlayerStatsManager>.Instance.GetCurrencyAmount(EShopItemCost.eCurrency) >= m_retryPrice)
    {
      m_retryButton.interactable = true;
      m_retryButton.onClick.AddListener(() => Retry());
    }
    else
    {
      m_retryButton.interactable = false;
    }

    m_crimeRateAtStakeText.text = mission.GetCrimeRateBonus().ToString() + "%";
    m_crimeRateAtButtonText.text = m_crimeRateAtStakeText.text;
  }

  public override void OnExit()
  {
    // Undoes the grey tint that DeactivateRetryButton may have applied.
    m_retryButton.image.color = Color.white;

    base.OnExit();
  }

  public void DeactivateRetryButton()
  {
    m_retryButton.interactable = false;
    m_retryButton.image.color = Color.grey;
  }

  private void Retry()
  {
    MonoSingleton<PlayerStatsManager>.Instance.AddCurrencyAmount(EShopItemCost.eCurrency, -m_retryPrice);
    HUDManager.s_failRetryCounter++;
    MonoSingleton<HUDManager>.Instance.RetryMission();

    MonoSingleton<SwrveEventsManager>.Instance.RetryAfterFailedMissionEvent();
    DriveMissionConfig mission = MonoSingleton<GameManager>.Instance.GetCurrentMissionConfig();

    // The patrol retry event is sent only for non-FTUE missions; the generic retry event above is
    // sent for every retry.
    if (!mission.IsFTUEMission())
    {
      CardSystem.Patrol patrol = MonoSingleton<GameManager>.Instance.GetSelectedPatrol();
      MonoSingleton<SwrveEventsManager>.Instance.MissionRetryEvent(mission, patrol.GetDefinition() as CardSystem.PatrolCardDef);
    }
  }
}
