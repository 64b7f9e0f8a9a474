// Keys of CGManager's current call context (Hashtable).
public enum ECallContextData
{
	eSelectedPatrols
}
