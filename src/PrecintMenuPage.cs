/*
 * A roster page that fills a grid with banner buttons, owned patrols first and then locked patrol
 * definitions, and shows a collected-versus-obtainable count. Clicking an owned banner opens the
 * detailed info page for that patrol. The patrol list is cached until OnExit, which clears every
 * new flag, drops the cache, turns off the precinct notification and saves.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;

[AddComponentMenu("PagesUI/Precint Menu Page")]
public class PrecintMenuPage : AbstractOfficerManagementPage
{
	[SerializeField]
	private GridLayoutGroup m_officersGrid;

	[SerializeField]
	private PatrolDetailedInfoPage m_patrolDetailedInfoPage;

	[SerializeField]
	private Text m_nbCollectedVehicles;

	private List<Patrol> m_allPatrols;

	private Patrol m_patrolTpHeal;

	public override void OnEnter()
	{
		base.OnEnter();
	}

	public override void Refresh()
	{
		Transform objTrans = m_officersGrid.transform;
		// Old banners are destroyed before the grid is rebuilt, so each refresh lists every patrol
		// exactly once.
		foreach (Transform t in objTrans)
		{
			Destroy(t.gameObject);
		}


		// The roster is fetched once per visit and later refreshes reuse it, so the new flags it
		// carries stay visible until OnExit clears them.
		if(m_allPatrols == null)
			m_allPatrols = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetAllPatrols();

		m_nbCollectedVehicles.text = ScriptLocalization.Get("Vehicles") + " " +  m_allPatrols.Count.ToString() + "/" + MonoSingleton<CardDatabase>.Instance.GetNbObtainablePatrols();

		foreach(Patrol patrol in m_allPatrols)
		{
			GameObject patrolButton = Instantiate(m_patrolBannerPrefab);
			PatrolBannerButton banner = patrolButton.GetComponent<PatrolBannerButton>();
			banner.transform.SetParent(m_officersGrid.transform, false);

			banner.Setup(this, patrol, MonoSingleton<CGManager>.Instance.IsPatrolSelected(patrol));
		}

		// Locked definitions get blocked banners with no click listener, placed after all owned
		// patrols.
		List<PatrolCardDef> lockedPatrols = PersistentSingletonComponent<RosterManager>.InstanceDirect.GetLockedPatrolDefs();

		for(int i = 0; i < lockedPatrols.Count; i++)
		{
			PatrolCardDef patrolDef = lockedPatrols[i];
			GameObject patrolButton = Instantiate(m_patrolBannerPrefab);
			PatrolBannerButton banner = patrolButton.GetComponent<PatrolBannerButton>();
			banner.transform.SetParent(m_officersGrid.transform, false);

			banner.SetupLocked(this, patrolDef);
		}
	}

	/// <summary>
	/// Order matters: the patrol must be set before Refresh reads it, and the page must be active
	/// before it is entered.
	/// </summary>
	private void ShowPatrolDetailedInfo(Patrol p)
	{
		m_patrolDetailedInfoPage.Setup(this, p);
		m_patrolDetailedInfoPage.gameObject.SetActive(true);
		m_patrolDetailedInfoPage.Refresh();
		m_patrolDetailedInfoPage.OnEnter();
	}

	public override void OnPatrolButtonClicked(Patrol p)
	{
		ShowPatrolDetailedInfo(p);
	}

	public override void OnExit()
	{
		// If the page has not been refreshed since the last exit, there is no cached list to clear
		// or save.
		if(m_allPatrols == null) 
			return;
		
		for(int i = 0; i < m_allPatrols.Count; ++i)
		{
			if(m_allPatrols[i].IsNew == true)
				m_allPatrols[i].IsNew = false;
		}
		m_allPatrols = null;
		MonoSingleton<MainMenuManager>.Instance.SetPrecintNotification(false);
		PersistentSingletonComponent<SaveDataManager>.InstanceDirect.Save();

		m_wakeUpTransitioner.OnEnter(2);
	}
}
