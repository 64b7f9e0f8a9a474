using UnityEngine;
using UnityEngine.StandIn;

namespace Host
{
	// The scenes' stand-in: no scene files exist, so each builder creates the objects its scene holds and wires
	// the references its jobs need. Build index = order of registration.
	public static class SceneBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("OBBLoader", BuildObbLoader);
			Engine.RegisterScene("Boot", BootScene.Build);
			Engine.RegisterScene("loading", BootScene.BuildLoading);
			Engine.RegisterScene("MainMenu", MainMenuScene.Build);
			DistrictScenes.Register();
		}

		// Scene 0: the expansion-file loader, which asks for the storage permission and loads scene 1.
		private static void BuildObbLoader()
		{
			new GameObject("OBBSceneLoader").AddComponent<OBBSceneLoader>();
		}
	}
}
