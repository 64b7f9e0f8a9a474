namespace TimeManagement
{
	// How TimeUnit.GetTimeAsString writes a time: Dotted = hh:mm:ss.
	public enum ETimeFormat
	{
		Dotted
	}
}
