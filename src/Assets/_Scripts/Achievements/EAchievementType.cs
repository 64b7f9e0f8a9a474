// The game's achievements (AchievementManager's progress index; names sent to analytics).
public enum EAchievementType
{
	eCompleteAllTutorials,
	eGetRank20,
	eGetRank50,
	eDrive100MilesToTopSpeed,
	eGet10DifferetsVehicles,
	eGet15DifferetsVehicles,
	eGetAll20DifferetsVehicles,
	eCaptureAGang,
	eCaptureSuspectWithSpecialEnding,
	eCompleteMissionWithoutDamageToTheCity,
	eDestroy15ObjectsOfTheCity1Mission,
	eOpen1StarPack,
	eUnlockSuburbs,
	eUnlockIndustrial,
	eUnlockPort,
	eReach0CrimeRate1District,
	e20CopsToTheRiver,
	eUseSpikes30Times,
	eUsePIT30Times,
	eUseHonorArmor30Times,
	eUseGoldWatch30Times
}
