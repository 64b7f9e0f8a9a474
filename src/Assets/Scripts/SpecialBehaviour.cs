// Manoeuvre a special vehicle is running (Cooldown between two).
public enum SpecialBehaviour
{
	None,
	RunAfterHit,
	TurboBoost,
	UTurn,
	FakeRightTurn,
	RammingPlayer,
	AttackPlayer,
	BrakeStop,
	PitManeuverHit,
	ShotAtPlayer,
	BombAtPlayer,
	ShotInTheAir,
	CrossCountry,
	Cooldown,
	TrainingMode
}
