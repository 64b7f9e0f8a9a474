// The in-mission popup groups; the value indexes the saved completion states. InMissionTips is never completed.
public enum DialogGroupType
{
	FTUE_RewardGroup_001,
	InMissionTips
}
