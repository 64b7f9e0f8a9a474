// The follow camera's phases: on the player, or swinging to a secondary target, staying there and back.
public enum CameraState
{
	Normal,
	FadeInToSecondary,
	StayInSecondary,
	FadeOutFromSecondary
}
