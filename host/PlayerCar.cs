namespace Host
{
	// The player's patrol car scenes and the in-mission HUD.
	public static class PlayerCar
	{
		public static void Register()
		{
		}
	}
}
