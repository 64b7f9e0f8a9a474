// Role of a node in a tile's lane path; inner nodes are PathPoint.
public enum NodeType
{
	PathPoint,
	EnterJunction,
	ExitJunction,
	EnterStraightPath,
	ExitStraightPath
}
