/*
 * Fills one roster banner for a patrol card: vehicle name, evolution level, small portrait, type
 * icons, rarity frame and a fusion progress bar. Setup is for owned patrols and wires the click so
 * the owning page receives the patrol. SetupLocked shows the same definition data under a blocked
 * frame with no progress bar and no click listener. Both paths go through SetupDef, which also
 * stores the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;
using I2.Loc;
using DarkTonic.MasterAudio;

public class PatrolBannerButton : MonoBehaviour 
{
	[SerializeField]
	private Text m_vehicleName;
	[SerializeField]
	private Text m_vehicleLevel;
	[SerializeField]
	private Image m_vehicleIconImage;
	[SerializeField]
	private Image m_updBar;
	[SerializeField]
	private Text m_updText;
	[SerializeField]
	private GameObject m_framesContainer;
	[SerializeField]
	private Image m_portraitActive;
	[SerializeField]
	private Text m_textType;
	[SerializeField]
	private GameObject m_normalType;
	[SerializeField]
	private GameObject m_fastType;
	[SerializeField]
	private GameObject m_heavyType;
	[SerializeField]
	private GameObject m_iconUndercover;
	[SerializeField]
	private GameObject m_iconBulletproof;
	[SerializeField]
	private GameObject m_iconSpecial;
	[SerializeField]
	private GameObject m_newLabel;

	[SerializeField]
	private GameObject m_fullBarShineEffectGameObject;
	[SerializeField]
	private GameObject m_maxLevelBar;

	protected AbstractOfficerManagementPage m_owner;
	protected Patrol m_patrol;

	private void SetupDef (AbstractOfficerManagementPage owner, PatrolCardDef patrolDef)
	{
		VehicleDef vehicleDef 		= patrolDef.PatrolVehicle;
		m_vehicleName.text 			= ScriptLocalization.Get(vehicleDef.NameKey);
		m_vehicleLevel.text 		= patrolDef.Evolution.ToString();
		m_portraitActive.sprite 	= Resources.Load<Sprite> (vehicleDef.GetSmallPortraitPath());
		ChangeType(patrolDef.PatrolVehicle);

		m_owner 					= owner;
	}

	public void Setup (AbstractOfficerManagementPage owner, Patrol p, bool isSelected)
	{			
		PatrolCardDef patrolDef = (PatrolCardDef) p.GetDefinition();
		SetupDef(owner, patrolDef);

		// Only the matching rarity frame is switched on; any other rarity value leaves every frame
		// as the prefab had it.
		switch(patrolDef.Rarity)
		{
		case (int)ECardRarity.eBronze:
			m_framesContainer.transform.FindChild ("Frame_Bronze").gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eSilver:
			m_framesContainer.transform.FindChild ("Frame_Silver").gameObject.SetActive(true);
			break;
		case (int)ECardRarity.eGold:
			m_framesContainer.transform.FindChild ("Frame_Gold").gameObject.SetActive(true);
			break;
		}

		m_patrol = p;
		
		if(p.IsNew == true)
			m_newLabel.SetActive(true);
		
		// Each call adds another listener, so a banner is meant to be set up once after it is
		// instantiated.
		GetComponent<Button>().onClick.AddListener(OnButtonClicked);

		int requiredAmount 		= patrolDef.FusionAmountNeeded;
		// A needed amount of zero shows the max-level bar instead of progress, which also keeps
		// the division below from dividing by zero.
		if(requiredAmount == 0)
		{
			m_maxLevelBar.SetActive(true);
		}
		else
		{
			// The owned count of the fusion material drives the bar. For example, 3 owned of 5
			// needed shows "3 / 5" and fills 0.6, while 7 of 5 caps the fill at 1 and turns on the
			// shine effect.
			float haveReqAmount 	= (patrolDef.FusionMaterial == null) ? 0 : MonoSingleton<PatrolCardStock>.Instance.GetAmount(patrolDef.FusionMaterial);
			m_updText.text 			= (int)haveReqAmount + " / " +  requiredAmount;
			m_updBar.fillAmount 	= Mathf.Min(1.0f, haveReqAmount / requiredAmount);
			if((int)haveReqAmount >= requiredAmount)
				m_fullBarShineEffectGameObject.SetActive(true);
		}
	}

	public void SetupLocked (AbstractOfficerManagementPage owner, PatrolCardDef patrolDef)
	{
		SetupDef(owner, patrolDef);
		m_framesContainer.transform.FindChild ("Frame_Blocked").gameObject.SetActive(true);
		m_updBar.gameObject.SetActive(false);
		m_updText.gameObject.SetActive(false);
	}

    /// <summary>
    /// Types are not exclusive. The three main type objects are hidden first and each matching type
    /// turns its own on, so the label keeps the last match in normal, fast, heavy order. The
    /// undercover, bulletproof and special icons are only switched on here, never off.
    /// </summary>
    private void ChangeType(VehicleDef vehicleDef)
    {  
		m_normalType.SetActive(false);
		m_fastType.SetActive(false);
		m_heavyType.SetActive(false);

	    if (vehicleDef.IsOfType (EVehicleType.eNormal))
		{
			m_textType.text = ScriptLocalization.Get("KeyNormalVehicle");
			m_normalType.SetActive(true);
	    }
		if (vehicleDef.IsOfType (EVehicleType.eFast))
		{
			m_textType.text = ScriptLocalization.Get("KeyFastVehicle");
			m_fastType.SetActive(true);
		}
		if (vehicleDef.IsOfType (EVehicleType.eHeavy))
		{
			m_textType.text = ScriptLocalization.Get("KeyHeavyVehicle");
			m_heavyType.SetActive(true);
		}
		if(vehicleDef.IsOfType(EVehicleType.eUndercover))
		{
			m_iconUndercover.SetActive(true);
		}
		if(vehicleDef.IsOfType(EVehicleType.eBulletproof))
		{
			m_iconBulletproof.SetActive(true);
		}
		if(vehicleDef.IsOfType(EVehicleType.eSpecial))
		{
			m_iconSpecial.SetActive(true);
		}
	}

	/// <summary>
	/// Plays the vehicle's selection sound, then lets the owner handle the patrol; m_patrol is only
	/// set by Setup, which is also the only path that adds this listener.
	/// </summary>
	private void OnButtonClicked()
	{
		MasterAudio.PlaySound(m_patrol.PatrolVehicleInstance.GetDefinition().VehicleSelectionSFX);
		m_owner.OnPatrolButtonClicked(m_patrol);
	}
}
