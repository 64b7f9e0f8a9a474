// The driving feats that earn respect, each with its BonusConfig in GameManager.
public enum RespectTypeEarn
{
	LongSkid,
	Doughnut,
	Bump,
	PIT,
	HighSpeed,
	SpecialEnding,
	Escorting,
	Intimidating,
	MoveToGoal,
	NearMiss
}
