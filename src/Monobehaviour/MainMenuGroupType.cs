// The main menu tutorial groups; the value indexes the saved completion states.
public enum MainMenuGroupType
{
	FTUE_WelcomeGroup_001,
	FTUE_CallsGroup_001,
	FTUE_CrimerateGroup_001,
	FTUE_TooltipsGroup_001
}
