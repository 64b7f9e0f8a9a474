using UnityEngine;

namespace Host
{
	// The precinct pages of the main menu (owned patrols, patrol details).
	public static class MainMenuPrecinct
	{
		public static void Build(Transform pages)
		{
		}
	}
}
