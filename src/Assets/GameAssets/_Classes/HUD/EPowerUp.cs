// The power-up numbers of VehicleDef.m_supportedPowerUps (an int array), equal to their EEnhancerItemId values.
public static class EPowerUp
{
	public const int Spikes = (int)EEnhancerItemId.PuInCallSpikeSticks;
	public const int PIT = (int)EEnhancerItemId.PuInCallPITManeuver;
	public const int Shield = (int)EEnhancerItemId.PuPreHonorArmour;
}
