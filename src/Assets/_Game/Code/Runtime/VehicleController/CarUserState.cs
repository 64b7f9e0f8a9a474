// What the player's car is doing: driven by the player, or a scripted reaction that overrides the input.
public enum CarUserState
{
	Normal,
	DoingPitManeuver,
	ShotAtPlayerReaction,
	RammingHitReaction
}
