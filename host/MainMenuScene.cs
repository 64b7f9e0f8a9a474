using UnityEngine;

namespace Host
{
	// The "MainMenu" scene: MainMenuManager, its pages and their transitioners.
	public static class MainMenuScene
	{
		public static void Build()
		{
			Transform pages = new GameObject("Pages").transform;
			MainMenuStore.Build(pages);
			MainMenuPrecinct.Build(pages);
			MainMenuMissions.Build(pages);
		}
	}
}
