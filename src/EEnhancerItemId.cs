// The power-ups and boosts: the names are the stock ids in the save, the values index the analytics counters
// and are the SkillID / m_supportedPowerUps numbers of the game data.
public enum EEnhancerItemId
{
	PuInCallSpikeSticks = 0,
	PuInCallHelicopter = 1,
	PuInCallPITManeuver = 2,
	PuInCallTrafficLightHack = 3,
	PuPreHonorArmour = 4,
	PuPreCleanUpCrew = 5,
	PuPreCallGoldWatch = 6,
	BstBadgeOfHonor = 7,
	BstBankroll = 8,
	BstGoodHealth = 9,
	PuPreBuyCactusSpikes = 10,
	Undefined = 11
}
