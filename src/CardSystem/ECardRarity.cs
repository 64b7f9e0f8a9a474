namespace CardSystem
{
	// CardDefinition.Rarity values.
	public enum ECardRarity
	{
		eBronze = 1,
		eSilver = 2,
		eGold = 3
	}
}
