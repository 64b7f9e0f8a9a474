/*
 * Base class for menu buttons placed from an OperationConfig. SetConfig parents and positions the
 * button, optionally tints its pin by crime-rate bonus, and finally calls the OnConfig hook for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class OperationButton : MonoBehaviour
{
    protected OperationConfig m_config;
    [SerializeField]
    private Image m_pinColor ;


    public abstract void UpdateContext ();

    public OperationConfig GetConfig()
    {
        return m_config;
    }

    public void SetConfig(OperationConfig config, Transform parentTransform, bool setColor)
    {
        // The cast runs even when setColor is false, so the config must always be a
        // DriveMissionConfig.
        DriveMissionConfig driveMissionConfig = (DriveMissionConfig)config;
        m_config = config;
        transform.SetParent(parentTransform);
        transform.localPosition = m_config.GetPositionInMenu();
        transform.localScale = Vector3.one;
        if (setColor)
        {
            m_pinColor.color = MonoSingleton<MainMenuManager>.Instance.GetCrimerateColor(driveMissionConfig.GetCrimeRateBonus());
        }
        this.OnConfig();
    }

    public virtual void OnConfig()
    {

    }
}
