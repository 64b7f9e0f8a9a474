// The variant of a pursuit (intimidate, race, illegal race) or waypoint (time attack) objective; eNone is the plain kind.
public enum EMissionSubType
{
	eNone,
	eIntimidate,
	eRacing,
	eIllegalRacing,
	eTimeAttack
}
