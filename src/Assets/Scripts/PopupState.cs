// The steps of a popup shown by AbstractPopupManager.
public enum PopupState
{
	None,
	PopupEnterState,
	PopupShownState,
	PopupExitState
}
