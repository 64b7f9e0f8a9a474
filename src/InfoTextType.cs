// The kinds of lines the main menu news ticker (CGManager) shows; the value indexes its message bags.
public enum InfoTextType
{
	Generic,
	CrimeRate,
	AvailableCalls,
	OfficersInOngoing,
	OfficersInOngoingDanger,
	OfficersInCompleted,
	OfficersInFailed
}
