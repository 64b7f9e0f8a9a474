namespace Host
{
	// Scene 1, the boot scene (GameManager, BootManager and the managers that live through the whole game),
	// and the "loading" scene.
	public static class BootScene
	{
		public static void Build()
		{
		}

		public static void BuildLoading()
		{
		}
	}
}
