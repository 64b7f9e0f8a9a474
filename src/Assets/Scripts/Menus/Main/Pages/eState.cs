// The transitioners of a page's wake-up MenuTransitionerContainer: entering and leaving.
public enum eState
{
	Enter = 0,
	Exit = 1
}
