namespace Host
{
	// The district bootstrap scenes ("<name>.ANDROID"), their layer scenes, the player vehicle scenes and the
	// prefabs a mission loads.
	public static class DistrictScenes
	{
		public static void Register()
		{
			TrafficCity.Register();
			PlayerCar.Register();
		}
	}
}
