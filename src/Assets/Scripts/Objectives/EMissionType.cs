// The kind of a mission objective (pins, start popup icons, analytics names); eCheck has no objective of its own.
public enum EMissionType
{
	ePursuit,
	eWaypoint,
	eEscort,
	eCollect,
	eTraining,
	eMoveToGoal,
	eTreasureHunt,
	eCheck
}
