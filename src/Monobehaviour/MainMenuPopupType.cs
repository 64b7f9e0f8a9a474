// The main menu tutorial popups; None (0) is no popup.
public enum MainMenuPopupType
{
	None,
	FTUE_Welcome_001,
	FTUE_Calls_001,
	FTUE_Calls_002
}
