// The wallets a shop price or condition is read from (indices of PlayerStatsManager's currency amounts).
public enum EShopItemCost
{
	eCurrency = 0,
	e3BitStar = 2
}
