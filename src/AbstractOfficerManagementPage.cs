/*
 * Base for menu pages that list patrols as banners built from a prefab and react when a banner's
 * patrol is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using CardSystem;
using DarkTonic.MasterAudio;

public abstract class AbstractOfficerManagementPage : AbstractMenuPage
{
	[SerializeField]
	protected GameObject m_patrolBannerPrefab;

	public abstract void OnPatrolButtonClicked(Patrol p);

	public void OnButtonHoldClick(Patrol p)
	{
	}
}
