using UnityEngine;

namespace Host
{
	// The store pages of the main menu (store tab, purchase confirmations, boosts, inventory).
	public static class MainMenuStore
	{
		public static void Build(Transform pages)
		{
		}
	}
}
