// Kind of vehicle the traffic system drives; the civilian car answers to Normal, Traffic and RandomTraffic.
public enum VehicleType
{
	Normal,
	Traffic = Normal,
	RandomTraffic = Normal,
	Suspect,
	EscortMe,
	AttackEscort,
	VehicleWithModel,
	NoType
}
