// Who steers a traffic vehicle; a new vehicle is None, which is also Normal (lane driving).
public enum VehicleControlState
{
	None,
	Normal = None,
	SurpriseEnding,
	ForcedTurnLeft,
	ForcedTurnRight,
	PanicStart,
	PanicEnd
}
