/*
 * Popup that shows the old and new title as localized text, plus the Facebook user name. The name
 * label is hidden while FacebookManager has no name, as before login or after logout.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpTitlePopUp : AbstractMenuPage {
    [SerializeField]
    private Text m_oldTitleLabel;
    [SerializeField]
    private Text m_newTitleLabel;
    [SerializeField]
    private Text m_playerName;

    public void Refresh(string oldtitle, string newTitle)
	{
		m_oldTitleLabel.text = I2.Loc.ScriptLocalization.Get( oldtitle, false );
		m_newTitleLabel.text = I2.Loc.ScriptLocalization.Get( newTitle, false );
		
		 
		string fbUser = PersistentSingletonComponent<FacebookManager>.InstanceDirect.GetUserName();
		
		if( fbUser==null)
		{
			m_playerName.text = string.Empty;
			m_playerName.gameObject.SetActive(false);
		}
		else
		{
			m_playerName.text = fbUser;
			m_playerName.gameObject.SetActive(true);
		}
	}
}
