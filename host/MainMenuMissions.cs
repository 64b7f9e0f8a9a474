using UnityEngine;

namespace Host
{
	// The drive-mission pages of the main menu (district map pins, briefing, patrol selection).
	public static class MainMenuMissions
	{
		public static void Build(Transform pages)
		{
		}
	}
}
