using UnityEngine;

public class InventoryPage : AbstractMenuPage {

	[SerializeField]
	private MenuTransitionerContainer m_exitTransitionerContainer = null;
	
	[SerializeField]
	private int m_exitTransitionerIndex = 0;

	public override void OnExit()
	{		
		if (!gameObject.activeSelf)
		{
			//double back problem -> sometimes this is called twice and second time
			//menu transitioner throws exception, because it was destroyed the first 
			//time OnExit was called. The explicit return here handles this case.
			return;
		}
		
		base.OnExit();
		
		// Runs after the base hides this page, so the activeSelf check above rejects any repeat
		// call.
		if (m_exitTransitionerContainer != null)
		{		
			m_exitTransitionerContainer.OnEnter(m_exitTransitionerIndex);
		}
	}		
}
