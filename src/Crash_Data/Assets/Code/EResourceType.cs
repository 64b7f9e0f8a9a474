// The resources a mission pays out (indices of PlayerStatsManager's currency amounts).
public enum EResourceType
{
	eSoftCurrency = 0
}
