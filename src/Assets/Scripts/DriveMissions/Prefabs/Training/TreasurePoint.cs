/*
 * Collectible point: any collider entering its trigger spawns a pooled effect released after 3
 * seconds and adjusts respect by the sign of the bonus. It then reports the time bonus and
 * treasure value through m_collectedAction, which must be assigned, and plays the HUD's objective
 * VFX.
 */
using System;
using PoolSystem;
using UnityEngine;

public class TreasurePoint : MonoBehaviour
{
    [SerializeField]
    private GameObject m_collectedEffect;

    [Tooltip("Bonus or penalty depends on the BonusPoints sign!!!!")]
    [SerializeField]
    private BonusConfig m_respectBonus;

    [SerializeField]
    private int m_timeBonus;

    [SerializeField]
    private int m_treasureValue;

    public Action<TreasurePoint, int, int> m_collectedAction;

    void OnTriggerEnter(Collider collision)
    {
        GameObject effect = PoolManager.Instance.GetInstance(m_collectedEffect);
        effect.SetActive(true);
        effect.transform.position = gameObject.transform.position;
        effect.GetComponent<PoolInstanceListener>().ReleaseAfterTime(3, false);

        // Positive points reduce the penalty, negative ones add their absolute value as penalty,
        // and zero changes nothing.
        if (m_respectBonus.BonusPoints > 0)
        {
            PlayerStatsManager.Instance.ReducePenaltyRespect(m_respectBonus, transform.position);
        }
        else if (m_respectBonus.BonusPoints < 0)
        {
            PlayerStatsManager.Instance.AddPenaltyRespect(-m_respectBonus.BonusPoints, transform.position);
        }

        m_collectedAction(this, m_timeBonus, m_treasureValue);
        HUDManager.Instance.PlayObjectiveCollectedVFX();
    }
}
