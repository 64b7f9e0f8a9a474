namespace Host
{
	// The city a mission is played in: road tiles built from the district's data, and the traffic vehicle prefabs.
	public static class TrafficCity
	{
		public static void Register()
		{
		}
	}
}
