/*
 * Lists the player's available patrols as banner buttons in a grid, leaving out wrecked vehicles,
 * and passes the chosen patrol back to a parent setup page. OnEnter rebuilds the grid, hides the
 * power-up panel and go button, then pushes this page onto the main menu's page stack. A patrol
 * click or the back button pops the page and runs OnExit.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;
using System.Collections.Generic;

public class DriveMissionPatrolSelectionPage : AbstractOfficerManagementPage
{
	[SerializeField]
	private GridLayoutGroup m_patrolsGrid = null;

    [SerializeField]
    private GameObject m_passivePowerUpsPanel;

    [SerializeField]
    private GameObject m_goButtonGameObject;
	
	List<Patrol> m_availablePatrols;	
	private DriveMissionSetupPage m_parent;	
    
	public override void OnEnter()
	{
		Refresh();
        m_passivePowerUpsPanel.SetActive(false);
        m_goButtonGameObject.SetActive(false);
		base.OnEnter();
		
		MonoSingleton<MainMenuManager>.Instance.StackPage(this);
	}
	
	public void Setup(DriveMissionSetupPage parent, DriveMissionConfig missionConfig)
	{
		m_parent = parent;
	}

	public override void Refresh()
	{	
		// Destroys the patrol buttons
		Transform vgTransform = m_patrolsGrid.transform;
		// Destroy only takes effect at the end of the frame, so destroying children while
		// iterating the transform does not skip any.
		foreach(Transform child in vgTransform)
		{
			Destroy(child.gameObject);
		}
		
		// Builds the patrol buttons
		m_availablePatrols = RosterManager.InstanceDirect.GetAvailablePatrols();
		foreach(Patrol p in m_availablePatrols)
		{
			if(p.PatrolVehicleInstance.GetState() == EVehicleState.eWrecked)
			{
				continue;
			}

			PatrolBannerButton pbb = Instantiate(m_patrolBannerPrefab).GetComponent<PatrolBannerButton>();
			pbb.transform.SetParent(m_patrolsGrid.transform);
			pbb.transform.localScale = Vector3.one;
			// The last argument marks the banner as selected when the CG manager already has this
			// patrol selected.
			pbb.Setup(this, p, MonoSingleton<CGManager>.Instance.IsPatrolSelected(p));
		}
	}

	
	public override void OnPatrolButtonClicked(Patrol p)
	{
		// Without a prior Setup call the click only closes the page and no patrol is reported.
		if(m_parent != null)
		{
			m_parent.OnPatrolSelected(p);
		}
		
		MonoSingleton<MainMenuManager>.Instance.UnstackPage();
		OnExit();
	}
		
	public override void OnExit()
	{
		m_availablePatrols = null;
		m_wakeUpTransitioner.OnEnter(2);
	}
			
	public void OnBackButtonClicked()
	{
		MonoSingleton<MainMenuManager>.Instance.UnstackPage();
		OnExit();
	}
}
