// What an FTUECondition tests (its value's format depends on the kind).
public enum EFTUEConditionType
{
	callCompleted,
	cleanUpCrewPowerUpStockIsAvailable,
	existsUpgradablePatrol,
	helicopterPowerUpStockIsAvailable,
	menuPageVisitedTimes,
	menuPopupGroupIsCompleted,
	rankReached,
	secondPowerUpIsAvailable,
	softCurrency,
	trafficHackPowerUpStockIsAvailable,
	vehicleIsRecommended,
	starsCollected
}
