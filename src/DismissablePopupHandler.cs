/*
 * Hides its own GameObject on back, then runs the cancel action a subclass set through
 * SetCancelAction; the cancel button first unstacks it from HUDManager.
 */
using System;
using UnityEngine;

public class DismissablePopupHandler : MonoBehaviour, IDismissablePopupHandler
{
	protected Action m_cancelAction;

	protected void SetCancelAction(Action cancelAction)
	{
		m_cancelAction = cancelAction;
	}

	public void OnBack()
	{
		gameObject.SetActive(false);
		if(m_cancelAction != null)
		{
			m_cancelAction();
		}
	}

	public void OnCancelButtonClicked()
	{
		HUDManager.Instance.UnstackPopupHandler();
		OnBack();
	}
}
