/*
 * Pickup that responds once to a collider on the player layer. It spawns a pooled effect at its
 * own position, adds time to the HUD's current objective and adds health to the player's
 * HealthController. After m_deactivateTime seconds it hides its own object.
 */
using UnityEngine;
using System.Collections;

public class PlayerBonus : MonoBehaviour
{
    [SerializeField]
    private GameObject m_collectedEffect = null;

    public int m_timeBonus;

    [SerializeField]
    private int m_healthBonus;

    [SerializeField]
    private float m_healthFactorBonus;

    //effect deactivation time
    [SerializeField]
    private float m_deactivateTime = 0.0f;

    //control del collider
    private bool m_triggered = false;

    private void OnTriggerEnter(Collider collision)
    {
        int layer = collision.gameObject.layer;
        if(layer != GameConstants.s_LayerPlayer || m_triggered)
        {
            return;
        }

        // Set before the delayed deactivation so that trigger events during the wait are ignored.
        // The flag is never cleared here, so a reactivated object stays inert.
        m_triggered = true;

        GameObject collectedInstance = MonoSingleton<PoolSystem.PoolManager>.Instance.GetInstance(m_collectedEffect);

        collectedInstance.SetActive(true);
        collectedInstance.transform.position = gameObject.transform.position;
        // The effect returns itself to the pool after three seconds, whatever m_deactivateTime is.
        collectedInstance.GetComponent<PoolSystem.PoolInstanceListener>().ReleaseAfterTime(3.0f,false);

        if(m_timeBonus != 0)
        {
            MonoSingleton<HUDManager>.Instance.GetCurrentObjective().AddTime(m_timeBonus);
        }

        if(m_healthBonus > 0 || m_healthFactorBonus > 0.0f)
        {
            HealthController healthController = collision.gameObject.GetComponentInParent<HealthController>();
            if(healthController != null)
            {
                if(m_healthBonus > 0)
                {
                  healthController.AddHealth(m_healthBonus);
                }

                if(m_healthFactorBonus > 0.0f)
                {
                  healthController.AddHealthFactor(m_healthFactorBonus);
                }
            }
            // The feedback plays whenever a health bonus is configured, even when no
            // HealthController was found among the collider's parents.
            MonoSingleton<HUDManager>.Instance.PlayHealthFeedback();
        }

        StartCoroutine(WaitAndDeactivate());
    }

    private IEnumerator WaitAndDeactivate()
    {
        yield return new WaitForSeconds(m_deactivateTime);
        gameObject.SetActive(false);
    }
}
