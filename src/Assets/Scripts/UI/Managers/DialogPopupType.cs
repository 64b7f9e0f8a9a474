// The in-mission dialog popups; None and e_None (0) are no popup. The first two of DialogPopupManager's list are
// hand tutorials (closed by touching the screen).
public enum DialogPopupType
{
	None,
	e_None = None,
	Training_Start_001,
	Training_Restart_001,
	FTUE_Reward_001,
	TemeraryDriving_001,
	ExplainSpikesPU_001,
	ExplainPitManeuverPU_001,
	ExplainHonorArmorPU_001,
	ExplainGoldWatchPU_001,
	IntimidateTraining_001
}
