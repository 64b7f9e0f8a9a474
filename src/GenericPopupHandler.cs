using System;
using UnityEngine;
using UnityEngine.UI;

// The main menu's OK / Cancel popup (not enough money, purchase failed, quit confirmation...): its texts are
// localization keys; OK runs the OK action, Cancel and Back run the cancel action. Cancel shows only with one.
public class GenericPopupHandler : DismissablePopupHandler
{
	[SerializeField] private Text m_titleText;
	[SerializeField] private Text m_descriptionText;
	[SerializeField] private Text m_okButtonText;
	[SerializeField] private Button m_okButton;
	[SerializeField] private Button m_cancelButton;

	private Action m_okAction;

	public void Setup(string titleKey, string descriptionKey, string okButtonKey, Action okAction, Action cancelAction)
	{
		m_titleText.text = string.IsNullOrEmpty(titleKey) ? string.Empty : I2.Loc.ScriptLocalization.Get(titleKey);
		m_descriptionText.text = I2.Loc.ScriptLocalization.Get(descriptionKey);
		if (okButtonKey != null)
		{
			m_okButtonText.text = I2.Loc.ScriptLocalization.Get(okButtonKey);
		}
		m_okAction = okAction;
		SetCancelAction(cancelAction);
		m_cancelButton.gameObject.SetActive(cancelAction != null);
		m_okButton.onClick.RemoveAllListeners();
		m_okButton.onClick.AddListener(OnOkButtonClicked);
		m_cancelButton.onClick.RemoveAllListeners();
		m_cancelButton.onClick.AddListener(OnCancelClicked);
	}

	public void OnOkButtonClicked()
	{
		MainMenuManager.Instance.UnstackPopupHandler();
		gameObject.SetActive(false);
		if (m_okAction != null)
		{
			m_okAction();
		}
	}

	public void OnCancelClicked()
	{
		MainMenuManager.Instance.UnstackPopupHandler();
		OnBack();
	}
}
