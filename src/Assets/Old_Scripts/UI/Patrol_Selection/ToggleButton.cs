/*
 * Connects an officer button to its management page: Setup stores the page, and both a click and a
 * hold pass this button's patrol back to that page.
 */
using UnityEngine;
using CardSystem;
using UnityEngine.UI;


public class ToggleButton : BasicOfficerButton
{
	private TouchListener m_touchListener;
	protected AbstractOfficerManagementPage m_owner;
	
	public void Setup( AbstractOfficerManagementPage owner ,Patrol p, bool isSelected )
	{
		Setup(p);

		m_owner = owner;
		GetComponent<Button>().onClick.AddListener(OnButtonClicked);
		m_touchListener = GetComponent<TouchListener>();
		// Assigning the delegate replaces any hold handler set earlier on this listener.
		m_touchListener.OnHold = OnHoldClick;
	}

	void OnHoldClick(GameObject go)
	{
		m_owner.OnButtonHoldClick(m_patrol);
	}
	
	void OnButtonClicked()
	{
		m_owner.OnPatrolButtonClicked(m_patrol);
	}
}
