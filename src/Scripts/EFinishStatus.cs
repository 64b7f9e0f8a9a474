// How a mission ended, sent with the analytics events.
public enum EFinishStatus
{
	eWin,
	eLoseByTime,
	eLoseByEscort,
	eLoseByIntimidate,
	eLoseByRace,
	ePauseQuit
}
