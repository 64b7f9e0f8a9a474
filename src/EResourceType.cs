// The resources a mission pays out (indices of PlayerStatsManager's currency amounts): the mission's star is index 2.
public enum EResourceType
{
	eSoftCurrency = 2
}
