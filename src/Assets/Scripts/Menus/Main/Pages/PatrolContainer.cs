/*
 * Shows one patrol card: its name, level, portrait, rarity frame, vehicle type label and icons,
 * and a fusion progress bar. Setup and Refresh both first swap the given definition for the
 * definition of the patrol the player owns, when there is one, store it in m_currentPatrol and
 * then draw from it. Refresh redraws only the bar.
 */
using CardSystem;
using UnityEngine;
using UnityEngine.UI;

public class PatrolContainer : MonoBehaviour
{
    [SerializeField]
    Text m_vehicleName = null;
    [SerializeField]
    Text m_vehicleLevel = null;

    [SerializeField]
    Image m_vehicleIconImage = null;
    [SerializeField]
    Image m_updBar = null;
    [SerializeField]
    Text m_updText = null;
    [SerializeField]
    GameObject m_framesContainer = null;
    [SerializeField]
    Image m_portraitActive = null;

    [SerializeField]
    Text m_textType = null;
    [SerializeField]
    GameObject m_iconUndercover = null;
    [SerializeField]
    GameObject m_iconBulletproof = null;
    [SerializeField]
    GameObject m_iconSpecial = null;
    [SerializeField]
    GameObject m_newLabel = null;
    [SerializeField]
    GameObject m_fullBarShineEffectGameObject = null;
    [SerializeField]
    GameObject m_maxLevelBar = null;

    /// <summary>
    /// Set by SetExpBar from IsStockAtMax; it keeps its last value when the card needs no fusion
    /// material.
    /// </summary>
    private bool m_limitReached;
    public bool LimitReached { get { return m_limitReached; } }

    private PatrolCardDef m_currentPatrol;
    public PatrolCardDef CurrentPatrolDef { get { return m_currentPatrol; } }

    public void Setup(PatrolCardDef p)
    {
        m_currentPatrol = GetRealPatrol(p);

        // All three frames are hidden before one is shown, so a reused container shows at most
        // one; a rarity other than 1, 2 or 3 shows none.
        GameObject bronzeFrame = m_framesContainer.transform.FindChild("Frame_Bronze").gameObject;
        GameObject silverFrame = m_framesContainer.transform.FindChild("Frame_Silver").gameObject;
        GameObject goldFrame = m_framesContainer.transform.FindChild("Frame_Gold").gameObject;

        bronzeFrame.SetActive(false);
        silverFrame.SetActive(false);
        goldFrame.SetActive(false);

        SetupDef(m_currentPatrol);

        switch (m_currentPatrol.Rarity)
        {
            case 1:
                bronzeFrame.SetActive(true);
                break;
            case 2:
                silverFrame.SetActive(true);
                break;
            case 3:
                goldFrame.SetActive(true);
                break;
        }

        SetExpBar(m_currentPatrol);
    }

    //////////////////////////////////////////////////////////////////////
    // Set EXP Bar
    //////////////////////////////////////////////////////////////////////
    private void SetExpBar(PatrolCardDef p)
    {
        int nbNeeded = p.FusionAmountNeeded;
        // A need of zero shows the max level bar and returns before the text and the fill are
        // touched, which also avoids dividing by zero.
        if (nbNeeded == 0)
        {
            m_maxLevelBar.SetActive(true);
            return;
        }

        // Example: 7 of 10 cards shows 7 / 10 with a fill of 0.7, and 12 of 10 shows 12 / 10 with
        // the fill capped at 1. No fusion material counts as 0.
        float cardAmount = p.FusionMaterial != null ? MonoSingleton<PatrolCardStock>.Instance.GetAmount(p.FusionMaterial) : 0f;
        m_updText.text = (int)cardAmount + " / " + nbNeeded;
        m_updBar.fillAmount = Mathf.Min(1f, cardAmount / nbNeeded);

        m_limitReached = p.IsStockAtMax();

        // When the stock is at its maximum, the count text is hidden and the max level bar is
        // shown instead.
        m_updText.gameObject.SetActive(!m_limitReached);
        m_maxLevelBar.SetActive(m_limitReached);
    }

    /// <summary>
    /// Prefers the definition of the owned patrol, which can differ from p, and also writes the
    /// result to m_currentPatrol.
    /// </summary>
    private PatrolCardDef GetRealPatrol(PatrolCardDef p)
    {
        Patrol aPatrol = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetPatrol(p);

        PatrolCardDef finalPatrol = aPatrol == null ? p : (PatrolCardDef)aPatrol.GetDefinition();
        m_currentPatrol = finalPatrol;
        return finalPatrol;
    }

    public void Refresh()
    {
        // Resolving again picks up any change to the owned patrol's definition since Setup.
        m_currentPatrol = GetRealPatrol(m_currentPatrol);
        SetExpBar(m_currentPatrol);
    }



    void ChangeType(VehicleDef vehicleDef)
    {
        m_iconSpecial.SetActive(false);
        m_iconBulletproof.SetActive(false);
        m_iconUndercover.SetActive(false);

        // The label takes the last match among normal, fast and heavy, so heavy wins when several
        // apply; with no match it keeps its previous text. The three icons are set independently.
        if (vehicleDef.IsOfType(EVehicleType.eNormal))
        {
            m_textType.text = I2.Loc.ScriptLocalization.Get("KeyNormalVehicle");
        }
        if (vehicleDef.IsOfType(EVehicleType.eFast))
        {
            m_textType.text = I2.Loc.ScriptLocalization.Get("KeyFastVehicle");
        }
        if (vehicleDef.IsOfType(EVehicleType.eHeavy))
        {
            m_textType.text = I2.Loc.ScriptLocalization.Get("KeyHeavyVehicle");
        }
        if (vehicleDef.IsOfType(EVehicleType.eUndercover))
        {
            m_iconUndercover.SetActive(true);
        }
        if (vehicleDef.IsOfType(EVehicleType.eBulletproof))
        {
            m_iconBulletproof.SetActive(true);
        }
        if (vehicleDef.IsOfType(EVehicleType.eSpecial))
        {
            m_iconSpecial.SetActive(true);
        }
    }

    private void SetupDef(PatrolCardDef patrolDef)
    {
        VehicleDef vehicle = patrolDef.PatrolVehicle;
        m_vehicleName.text = I2.Loc.ScriptLocalization.Get(vehicle.NameKey);
        m_vehicleLevel.text = patrolDef.Evolution.ToString();
        m_portraitActive.sprite = Resources.Load<Sprite>(vehicle.GetSmallPortraitPath());
        ChangeType(patrolDef.PatrolVehicle);
    }
}
