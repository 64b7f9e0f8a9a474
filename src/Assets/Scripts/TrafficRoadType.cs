// Kind of road tile a TrafficInfo registers; serialized in the tile data.
public enum TrafficRoadType
{
	Straight,
	StraightBridge,
	StraightParkingT,
	ShorcutStraight,
	ShorcutTurn,
	ShorcutJunctionT,
	JunctionT,
	JunctionX,
	TurnX20,
	TurnX40,
	DiagonalShort,
	DiagonalLong
}
